/*
 * Assembles a UI character from three Spine graphics on the children NpcBody, NpcHair and NpcHead.
 * Both the getters and Awake fill these references when they are missing, so the properties also
 * work before Awake. UpdateCharacter assigns new body and head skeleton data, either given
 * directly or loaded from the "spinedata" bundle by id. It then points both head bone followers at
 * the "head" bone and re-initialises. color tints all three graphics at once, while SetAnimation
 * only touches the body.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;

public class UICharacter : MonoBehaviour 
{
	private SkeletonGraphic _skeletonGraphicBody;
	public SkeletonGraphic skeletonGraphicBody{
		get{
			if(_skeletonGraphicBody == null){
				_skeletonGraphicBody = transform.Find("NpcBody").GetComponent<SkeletonGraphic>();
			}

			return _skeletonGraphicBody;
		}
	}
	
	private SkeletonGraphicSeparator _skeletonGraphicHeadSeperator;
	public SkeletonGraphicSeparator skeletonGraphicHeadSeperator{
		get{
			if(_skeletonGraphicHeadSeperator == null){
				_skeletonGraphicHeadSeperator = transform.Find("NpcHair").GetComponent<SkeletonGraphicSeparator>();
			}

			return _skeletonGraphicHeadSeperator;
		}
	}

	private SkeletonPartsGraphic _skeletonPartsGraphicHead;
	public SkeletonPartsGraphic skeletonPartsGraphicHead{
		get{
			if(_skeletonPartsGraphicHead == null){
				_skeletonPartsGraphicHead = transform.Find("NpcHead").GetComponent<SkeletonPartsGraphic>();
			}

			return _skeletonPartsGraphicHead;
		}
	}

	private string bodyPath = "Spine/Body/";
	private string headPath = "Spine/Head/";

	//BodyColor
	public Color color{
		set{
			// The body, hair separator and head parts are tinted together so they stay matched.
			skeletonGraphicBody.color = value;
			skeletonGraphicHeadSeperator.color = value;
			skeletonPartsGraphicHead.color = value;
		}
	}
	void Awake () 
	{
		if(_skeletonGraphicBody == null){
			_skeletonGraphicBody = transform.Find("NpcBody").GetComponent<SkeletonGraphic>();
		}

		if(_skeletonGraphicHeadSeperator == null){
			_skeletonGraphicHeadSeperator = transform.Find("NpcHair").GetComponent<SkeletonGraphicSeparator>();
		}

		if(_skeletonPartsGraphicHead == null){
			_skeletonPartsGraphicHead = transform.Find("NpcHead").GetComponent<SkeletonPartsGraphic>();
		}
	}

	// Use this for initialization
	void Start () 
	{
		
	}

    public void UpdateCharacter(SkeletonDataAsset head, SkeletonDataAsset body)
    {
        skeletonGraphicBody.skeletonDataAsset = body;
        skeletonGraphicBody.Initialize(true);

        skeletonGraphicHeadSeperator.skeletonDataAsset = head;
        // Both followers, the one on the separator and the one on its parts graphic, get the bone
        // name "head" and are Reset before the separator is initialised.
        UIBoneFollower skeletonHeadUIBoneFollower = skeletonGraphicHeadSeperator.GetComponent<UIBoneFollower>();
        UIBoneFollower skeletonPartsHeadUIBoneFollower = skeletonGraphicHeadSeperator.skeletonPartsGraphic.GetComponent<UIBoneFollower>();

        skeletonHeadUIBoneFollower.boneName = "head";
        skeletonPartsHeadUIBoneFollower.boneName = "head";
        skeletonHeadUIBoneFollower.Reset();
        skeletonPartsHeadUIBoneFollower.Reset();

        // The head separator is initialised last, after its followers are configured.
        skeletonGraphicHeadSeperator.Initialize(true);
    }

    public void UpdateCharacter(int headId, int bodyId)
    {

        // The id is padded to three digits; for example, bodyId 3 loads "NPCBody003_SkeletonData".
        // If the cast fails, null is assigned.
        skeletonGraphicBody.skeletonDataAsset = Singleton<AssetManager>.Instance.LoadFromAssetBundle("spinedata", "NPCBody"+ bodyId.ToString("000") +"_SkeletonData", typeof(SkeletonDataAsset)) as SkeletonDataAsset;
        skeletonGraphicBody.Initialize(true);

        // The head uses the same naming, so headId 12 gives "NPCHead012_SkeletonData"; the
        // remaining steps match the other overload.
        skeletonGraphicHeadSeperator.skeletonDataAsset = Singleton<AssetManager>.Instance.LoadFromAssetBundle("spinedata", "NPCHead"+ headId.ToString("000") +"_SkeletonData", typeof(SkeletonDataAsset)) as SkeletonDataAsset;
        UIBoneFollower skeletonHeadUIBoneFollower = skeletonGraphicHeadSeperator.GetComponent<UIBoneFollower>();
        UIBoneFollower skeletonPartsHeadUIBoneFollower = skeletonGraphicHeadSeperator.skeletonPartsGraphic.GetComponent<UIBoneFollower>();

        skeletonHeadUIBoneFollower.boneName = "head";
        skeletonPartsHeadUIBoneFollower.boneName = "head";
        skeletonHeadUIBoneFollower.Reset();
        skeletonPartsHeadUIBoneFollower.Reset();

        skeletonGraphicHeadSeperator.Initialize(true);
    }

	public void SetAnimation(string animationName, bool loop = false){
		// These are the body's starting animation settings, which Spine applies when the skeleton
		// is initialised; the hair and head are left untouched.
		skeletonGraphicBody.startingLoop = loop;
		skeletonGraphicBody.startingAnimation = animationName;
	}
}
