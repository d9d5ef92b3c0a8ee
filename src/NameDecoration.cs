/*
 * Wall decoration fixed to the right wall that shows a name in a TextMesh and can be neither moved
 * nor stored. Clicking it outside edit mode opens NamePage with this object attached and can
 * advance the tutorial. SetName sizes the text to the name's length, and the sorting override puts
 * its sprites on the Bg layer just under the base order.
 */
using UnityEngine;
using IsoTools;
using SolneNo.UI_Page;

public class NameDecoration : WallDecoration
{
    private MainScene mainScene;
    public TextMesh textMeshName;

    private string lastName = string.Empty;

    protected override void Awake()
    {
        base.Awake();
        
        instanceId = -7;
        mainScene = GameObject.FindObjectOfType<MainScene>();

    }

    void Start()
    {
        if (textMeshName == null)
        {
            // Falls back to a child named "Text" when the field was not assigned.
            textMeshName = transform.Find("Text").GetComponent<TextMesh>();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init(int _x = 0, int _y = 0)
    {
        Init(_x, _y, WallDecorationDirection.Right);
        movable = false;
        storable = false;
    }

    public override void OnClick()
    {
        base.OnClick();

        if (!mainScene.mapController.isEditMode)
        {
            var namePage = mainScene.OpenPage(PageManager.pageResourcesPath + "NamePage", PageTransitionAniType.PlayTogether) as NamePage;
            namePage.nameDeco = this;
			
			// Advances only when tutorialStep is 0 and CurrentStep() is 2; any other click just
			// opens the page.
			if(Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 0 && Singleton<TutorialManager>.Instance.CurrentStep() == 2)
			{
				Singleton<TutorialManager>.Instance.TutorialNext();
			}
        }
    }

	/// <summary>
	/// 오브젝트 타일의 SpriteSortinOrder설정 오버라이드 하여 사용
	/// </summary>
	protected override void SetSortingOrder(int newX, int newY)
	{
		foreach (IsoObject item in isoObjList)
		{
			foreach (var node in dictCoordinates[item])
			{
                // On the last column or row the sum is pushed one further: with maxX and maxY 10,
                // maxSize 100 and node (0,0), cell (9,0) gives unit 10 and order 400 - 40 - 1 =
                // 359.
                int xNum = newX == mapController.maxX - 1 ? 1 : 0;
                int yNum = newY == mapController.maxY - 1 ? 1 : 0;

                int unitValue = newX + node.x + xNum + newY + node.y + yNum;
                // The -1 places it just under the base order for the same diagonal.
                int orderValue = mapController.maxSize * SORTING_GROUP_SPACING - unitValue * SORTING_GROUP_SPACING - 1;

                node.SetSpriteSortingOrder(orderValue);
                node.SetSortingLayer(SortingLayerName.Bg);
            }
		}
	}
    
    public void SetName(string newName)
    {
        // The size comes from Length, which counts UTF-16 characters, and is applied before the
        // text.
        SetCharacterSize(newName.Length);

        textMeshName.text = newName;
    }

    private void SetCharacterSize(int wordsCount)
    {
        // Lengths 1 to 8 shrink the size from 4 to 1.0, so three characters give 2.7; empty or
        // longer names only log and keep the previous size.
        switch (wordsCount)
        {
            case 1:
                textMeshName.characterSize = 4f;
                break;
            case 2:
                textMeshName.characterSize = 3.5f;
                break;
            case 3:
                textMeshName.characterSize = 2.7f;
                break;
            case 4:
                textMeshName.characterSize = 2.1f;
                break;
            case 5:
                textMeshName.characterSize = 1.65f;
                break;
            case 6:
                textMeshName.characterSize = 1.35f;
                break;
            case 7:
                textMeshName.characterSize = 1.175f;
                break;
            case 8:
                textMeshName.characterSize = 1.0f;
                break;
            default:
                Debug.Log("NameDecoration's name is over 8 words.");
                break;
        }    
    }
}
