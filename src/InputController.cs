/*
 * Turns touches into actions on an isometric map: tapping objects, long-pressing to pick one up,
 * dragging it across grid cells, panning and pinch-zooming the orthographic camera, and placing,
 * rotating, storing or cancelling the held object through MapController. Update reads touch 0 each
 * frame and routes its phase to Began, Hold, Drag or Click. Camera control runs whenever the touch
 * is on the world but not on an object, and LateUpdate then keeps the camera inside the background
 * sprite. The held object sits in one field whose setter switches edit mode and the edit buttons.
 * Every change of it goes through ChangeHoldObject, which lowers the old object and lifts the new
 * one. The per-touch flags are shared by all these methods and reset together when the touch ends,
 * so AddIsoGameObject sets them itself to make a freshly spawned object follow the finger at once.
 */
using DG.Tweening;
using IsoTools;
using IsoTools.Physics;
using SolneNo.Effect;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class InputController : MonoBehaviour
{
    private IsoWorld isoWorld;
    private Camera worldCamera;
    private MapController mapController;
    /// <summary>
    /// Backing field for currentHoldObject. Only FillAll writes it directly and so skips the
    /// setter's side effects; every other change goes through the property.
    /// </summary>
    private IsoGameObject _currentHoldObject;
    /// <summary>
    /// True from a touch that began outside any UI element until that touch ends or is cancelled.
    /// It gates all world handling in Update and the camera clamp in LateUpdate.
    /// </summary>
    private bool isTouchingGameWorld = false;
    /// <summary>
    /// Set when the touch lands on an IsoGameObject, or on the held one if something is held. While
    /// it is true the camera does not pan.
    /// </summary>
    private bool isTouchingIsoGameObject = false;
    /// <summary>
    /// Becomes true once a held object has moved under the finger. It suppresses Click at touch end
    /// and blocks both camera pan and pinch zoom.
    /// </summary>
    private bool isDraggingIsoGameObject = false;
    /// <summary>
    /// Iso-space point where the touch first hit an object, recorded once per touch by Began. Drag
    /// measures against it to decide when the touch turns into a map pan.
    /// </summary>
    private Vector2? lastTouchIsoGameObjectPos;
    /// <summary>
    /// Cleared at touch end. While it is set, the release is not treated as a tap and Hold will not
    /// pick up an object.
    /// </summary>
    public bool isClickingButton = false;
    /// <summary>
    /// World-space centre of the Background sprite and, below, its scaled size. Start fills both,
    /// and both must be set for LateUpdate to clamp the camera.
    /// </summary>
    public Vector2? bgPos;
    public Vector2? bgSize;
    /// <summary>
    /// Screen position from the previous pan frame. When it is null, the next pan frame only
    /// records the position instead of moving the camera.
    /// </summary>
    private Vector2? lastTouchCameraPos;
    /// <summary>
    /// When true, Update returns before any touch handling, while LateUpdate keeps running.
    /// </summary>
    public bool forceStopCheck = false;
    string smokeEffectPath = "Prefabs/InGameObject/Other/Smoke";

    string debugText = string.Empty;
    string debugText2 = string.Empty;

    /// <summary>
    /// Seconds the finger has stayed still on a pickable object. Hold compares it with
    /// enterEditModeTime, and touch end resets it to 0.
    /// </summary>
    float dragCount = 0;

    /// <summary>
    /// Last rounded grid cell passed to the position checks. The pair -1,-1 makes CheckPosition run
    /// them on the next frame, which is why ChangeHoldObject resets both.
    /// </summary>
    int lastDragX = -1;
    int lastDragY = -1;

    /// <summary>
    /// Seconds of stationary press before Hold picks an object up outside edit mode.
    /// </summary>
    public float enterEditModeTime = 1;
    /// <summary>
    /// Multiplier that turns the change in pinch distance, in pixels, into a change of orthographic
    /// size.
    /// </summary>
    public float zoomSpeed = 0.5f;

    string unlockText = "1";

    /// <summary>
    /// Setting a non-null object shows the edit buttons, raises its sprites above others unless its
    /// instanceId is -7, and switches the map to edit mode. Setting null hides the buttons and
    /// calls FreeAll. The field is assigned first because SetEditButtonActive reads it to decide
    /// which buttons apply.
    /// </summary>
    IsoGameObject currentHoldObject
    {
        get
        {
            return _currentHoldObject;
        }
        set
        {
            _currentHoldObject = value;
            if (_currentHoldObject != null)
            {
                SetEditButtonActive(true);
                if (_currentHoldObject.instanceId != -7)
                {
                    _currentHoldObject.SetHighestSpriteSortingOrder();
                }
                mapController.SetEditMode(true, true);
            }
            else
            {
                SetEditButtonActive(false);
                mapController.FreeAll();
            }
        }
    }

    /// <summary>
    /// Caches IsoWorld, the main camera and MapController, and measures the background once. If no
    /// object named Background exists, or it has no sprite, bgPos or bgSize stays null and the
    /// camera is never clamped.
    /// </summary>
    void Start()
    {
        isoWorld = IsoWorld.GetWorld();
        worldCamera = Camera.main;
        mapController = GameObject.FindObjectOfType<MapController>();
        Input.simulateMouseWithTouches = true;
        GameObject bg = GameObject.Find("Background");
        if (bg != null)
        {
            bgPos = new Vector2(bg.transform.position.x, bg.transform.position.y);
            var sr = bg.gameObject.GetComponent<SpriteRenderer>().sprite;
            if (sr != null)
            {
                // Sprite bounds are in the sprite's own units, so they are multiplied by the local
                // scale. A 10-unit-wide sprite with localScale.x 100 gives a width of 1000.
                float w = sr.bounds.size.x * bg.transform.localScale.x;
                float h = sr.bounds.size.y * bg.transform.localScale.y;
                bgSize = new Vector2(w, h);
            }
        }
    }

    void Update()
    {
        if (Debug.isDebugBuild)
        {
            // Debug builds derive a frame rate from the last frame time. For example, 0.02 s gives
            // 50.
            debugText = "Fps:" + Mathf.RoundToInt(1f / Time.deltaTime);
        }
        if (forceStopCheck)
        {
            return;
        }
        // No input is handled until Start has found both IsoWorld and MapController.
        if (isoWorld != null && mapController != null)
        {
            if (Input.touchCount > 0)
            {
                // Only a touch that begins off the UI marks the world as touched. A touch that
                // starts on a UI element never reaches the world handlers for its whole lifetime.
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                    {
                        isTouchingGameWorld = true;
                    }
                }
                // Only touch 0 drives the phase handlers. A second finger matters only for the
                // pinch zoom in TouchCamera.
                if (isTouchingGameWorld)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        Began();
                    }
                    if (Input.GetTouch(0).phase == TouchPhase.Stationary)
                    {
                        Hold();
                    }
                    if (Input.GetTouch(0).phase == TouchPhase.Moved)
                    {
                        Drag();
                    }
                    if (Input.GetTouch(0).phase == TouchPhase.Canceled || Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        // A release counts as a tap only if no object was dragged during this
                        // touch and no button took it.
                        if (!isDraggingIsoGameObject && !isClickingButton)
                        {
                            Click();
                        }
                        // All per-touch state is reset together so the next touch starts clean.
                        // The held object itself stays held across touches.
                        dragCount = 0;
                        isTouchingGameWorld = false;
                        isTouchingIsoGameObject = false;
                        isDraggingIsoGameObject = false;
                        lastTouchIsoGameObjectPos = null;
                        isClickingButton = false;
                        debugText2 = string.Empty;
                    }
                }
            }
            // Camera control runs on every frame where the world is touched but no object is. This
            // includes frames after Drag has released the object touch because the finger moved
            // away from its start.
            if (isTouchingGameWorld && !isTouchingIsoGameObject)
            {
                TouchCamera();
            }
            else
            {
                if (lastTouchCameraPos.HasValue)
                {
                    lastTouchCameraPos = null;
                }
            }
            // Runs every frame, touch or not, so placement checks and the edit button position
            // follow the held object after any move.
            CheckPosition();
        }
    }

    /// <summary>
    /// Runs after Update's pan and zoom, so the clamp applies to this frame's final camera
    /// position.
    /// </summary>
    void LateUpdate()
    {
        if (worldCamera.orthographic && isTouchingGameWorld && bgPos.HasValue && bgSize.HasValue)
        {
            // For an orthographic camera, orthographicSize is half the view height, and the half
            // width scales by the screen aspect. Size 100 on a 1920x1080 screen gives a halfWidth
            // of about 177.8.
            float halfZoomAmount = worldCamera.orthographicSize;
            float halfWidth = halfZoomAmount * Screen.width / Screen.height;

            Vector3 camPos = worldCamera.transform.position;
            float cameraMinX = camPos.x - halfWidth;
            float cameraMaxX = camPos.x + halfWidth;
            float cameraMinY = camPos.y - halfZoomAmount;
            float cameraMaxY = camPos.y + halfZoomAmount;

            float bgMinX = bgPos.Value.x - (bgSize.Value.x / 2f);
            float bgMaxX = bgSize.Value.x / 2f + bgPos.Value.x;
            float bgMinY = bgPos.Value.y - (bgSize.Value.y / 2f);
            float bgMaxY = bgSize.Value.y / 2f + bgPos.Value.y;

            // Each view edge that leaves the background is pushed back inside. Example: a
            // background centred at 0 with width 1000 gives bgMinX -500. A camera at x -400 has
            // its left edge at -577.8, so its x becomes -500 + 177.8 = -322.2. If the view is
            // wider than the background, both x tests fire and the max-side one, checked second,
            // wins.
            if (cameraMinX < bgMinX)
            {
                camPos.x = bgMinX + halfWidth;
            }
            if (cameraMaxX > bgMaxX)
            {
                camPos.x = bgMaxX - halfWidth;
            }
            if (cameraMinY < bgMinY)
            {
                camPos.y = bgMinY + halfZoomAmount;
            }
            if (cameraMaxY > bgMaxY)
            {
                camPos.y = bgMaxY - halfZoomAmount;
            }

            worldCamera.transform.position = camPos;
        }
        // Collect and emoji items are repositioned from the settled camera, and only outside the
        // visit scene.
        if (!mapController.isVisitScene)
        {
            mapController.mainScene.SetCollectItemPosition(worldCamera);
            mapController.mainScene.SetEmojiItemPosition(worldCamera);
        }
    }

    #region 物件拖曳、設定相關
    /// <summary>
    /// Spawns a map object for a shop or inventory entry and holds it at once. Dispatch compares
    /// exact runtime types, so a subclass of one of these data types matches no branch and nothing
    /// is spawned. Any object already held is first settled through DropCheck.
    /// </summary>
    public void AddIsoGameObject(BaseData data)
    {
        if (currentHoldObject != null)
        {
            DropCheck();
        }
        IsoGameObject iso = null;
        if (data.GetType() == typeof(FacilityData))
        {
            FacilityData facilityData = (FacilityData)data;
            iso = mapController.SpawnDecoration(facilityData.GetResourcesName(), facilityData.id);
        }
        else if (data.GetType() == typeof(DecorationData))
        {
            DecorationData decorationData = (DecorationData)data;
            // These four decoration types share the generic spawner keyed by the data id. Floor
            // tiles, wallpaper and wall decorations use decorationId with their own spawners.
            if (decorationData.type == DecorationData.DecorationType.kDecoration || decorationData.type == DecorationData.DecorationType.kTableAndChairs || decorationData.type == DecorationData.DecorationType.kPet || decorationData.type == DecorationData.DecorationType.kFDecoration)
            {
                iso = mapController.SpawnDecoration(decorationData.GetResourcesName(), decorationData.id);
            }
            else if (decorationData.type == DecorationData.DecorationType.kFloor)
            {
                iso = mapController.SpawnFloorTile(decorationData.GetResourcesName(), decorationData.decorationId);
                // Decoration colliders are switched off while a floor tile or wallpaper is held.
                // Cancel and FillAll switch them back on.
                mapController.SetDecorationColliderActive(false);
            }
            else if (decorationData.type == DecorationData.DecorationType.kWallPaper)
            {
                iso = mapController.SpawnWallpaper(decorationData.GetResourcesName(), decorationData.decorationId);
                mapController.SetDecorationColliderActive(false);
            }
            else if (decorationData.type == DecorationData.DecorationType.kWallDecoration)
            {
                iso = mapController.SpawnWallDecoration(decorationData.GetResourcesName(), decorationData.decorationId);
            }
        }
        else if (data.GetType() == typeof(FacilityInstanceData))
        {
            FacilityInstanceData facilityInstanceData = (FacilityInstanceData)data;
            iso = mapController.SpawnDecoration(facilityInstanceData);
        }
        else if (data.GetType() == typeof(DecorationInstanceData))
        {
            DecorationInstanceData decorationInstanceData = (DecorationInstanceData)data;
            DecorationData decorationData = decorationInstanceData.decoration;
            // Banner, wallpaper, floor and carpet instances are handled per type below. Every
            // other instance is spawned from its own instance data.
            if (decorationData.type == DecorationData.DecorationType.kBanner || decorationData.type == DecorationData.DecorationType.kWallPaper || decorationData.type == DecorationData.DecorationType.kFloor || decorationData.type == DecorationData.DecorationType.kCarpet)
            {
                if (decorationData.type == DecorationData.DecorationType.kFloor)
                {
                    iso = mapController.SpawnFloorTile(decorationData.GetResourcesName(), decorationData.decorationId);
                    mapController.SetDecorationColliderActive(false);
                }
                else if (decorationData.type == DecorationData.DecorationType.kWallPaper)
                {
                    iso = mapController.SpawnWallpaper(decorationData.GetResourcesName(), decorationData.decorationId);
                    mapController.SetDecorationColliderActive(false);
                }
                else if (decorationData.type == DecorationData.DecorationType.kBanner)
                {
                    // The banner and the carpet are not placed as separate items. The chosen id is
                    // parked in tempBannerId or tempCarpetId and the object is respawned from user
                    // data, so Drop can commit the id and Cancel can discard it.
                    mapController.tempBannerId = decorationData.decorationId;
                    iso = mapController.SpawnNameDecoration(Singleton<GameDataManager>.Instance.userData);
                }
                else if (decorationData.type == DecorationData.DecorationType.kCarpet)
                {
                    mapController.tempCarpetId = decorationData.decorationId;
                    iso = mapController.SpawnCarpet(Singleton<GameDataManager>.Instance.userData);
                }
            }
            else
            {
                if (decorationData.type != DecorationData.DecorationType.kWallDecoration)
                {
                    // getFromInventory makes Cancel mark the item as back in the inventory and
                    // destroy it, instead of moving it to an old position.
                    iso = mapController.SpawnDecoration(decorationInstanceData);
                    (iso as Decoration).getFromInventory = true;
                }
                else
                {
                    iso = mapController.SpawnWallDecoration(decorationInstanceData);
                    (iso as WallDecoration).getFromInventory = true;
                }
            }
        }
        // The touch flags are forced on so the current touch drags the new object straight away
        // instead of panning the camera, and Click is skipped when the touch ends.
        if (iso != null)
        {
            ChangeHoldObject(iso);
            isTouchingGameWorld = true;
            isTouchingIsoGameObject = true;
            isDraggingIsoGameObject = true;
        }
    }

    /// <summary>
    /// Spawns a fixed tutorial object at two sub-steps of the Shop tutorial step and holds it the
    /// same way AddIsoGameObject does. Other steps spawn nothing. Unlike AddIsoGameObject, it does
    /// not settle an object that is already held.
    /// </summary>
    public void AddTutorialIsoGameObject(TutorialManager.TutorialStep step, int currentStep)
    {
        IsoGameObject iso = null;
        if (step == TutorialManager.TutorialStep.Shop)
        {
            if (currentStep == 2)
            {
                iso = mapController.SpawnDecoration("Facility_2", 6, 8, DecorationDirection.LeftBottom, true, true);
            }
            else if (currentStep == 7)
            {
                iso = mapController.SpawnDecoration("TableChair_20003", 0, 0, DecorationDirection.LeftTop, true, true);
            }
        }
        if (iso != null)
        {
            ChangeHoldObject(iso);
            isTouchingGameWorld = true;
            isTouchingIsoGameObject = true;
            isDraggingIsoGameObject = true;
        }
    }

    /// <summary>
    /// Works out which edit buttons apply to the held object and places them at its viewport
    /// position. With nothing held, rotate, cancel and store are all false and the position is
    /// (0,0).
    /// </summary>
    private void SetEditButtonActive(bool active)
    {
        Vector2 position = Vector2.zero;
        bool rotate = false;
        bool cancel = false;
        bool store = false;
        if (currentHoldObject != null)
        {
            position = worldCamera.WorldToViewportPoint(currentHoldObject.mainIsoObj.transform.position);
            // Floor-standing decorations, including subclasses, can rotate unless their instanceId
            // is -7.
            if (currentHoldObject.GetType() == typeof(Decoration) || currentHoldObject.GetType().IsSubclassOf(typeof(Decoration)))
            {
                if (currentHoldObject.instanceId != -7)
                {
                    rotate = true;
                }
            }
            else if (currentHoldObject.GetType() == typeof(WallDecoration) || currentHoldObject.GetType() == typeof(Wallpaper))
            {
                // Plain WallDecoration and Wallpaper objects get rotate only at the grid corner
                // (maxX-1, maxY-1), where both walls meet. With maxX and maxY of 10, that corner
                // is cell (9,9).
                if (Mathf.RoundToInt(currentHoldObject.mainIsoObj.positionX) == mapController.maxX - 1 && Mathf.RoundToInt(currentHoldObject.mainIsoObj.positionY) == mapController.maxY - 1 && currentHoldObject.GetType() != typeof(NameDecoration))
                {
                    rotate = true;
                }
            }
            // Only held wallpaper or floor tiles get the cancel button.
            if (currentHoldObject.GetType() == typeof(Wallpaper) || currentHoldObject.GetType() == typeof(FloorTile))
            {
                cancel = true;
            }
            if (currentHoldObject.GetType() == typeof(Decoration) || currentHoldObject.GetType().IsSubclassOf(typeof(Decoration)))
            {
                // Store needs an instanceId other than -1 and the storable flag. Wallpaper is
                // excluded from the wall branch below.
                if ((currentHoldObject as Decoration).instanceId != -1 && (currentHoldObject as Decoration).storable)
                {
                    store = true;
                }
            }
            else if (currentHoldObject.GetType() == typeof(WallDecoration) || (currentHoldObject.GetType().IsSubclassOf(typeof(WallDecoration)) && currentHoldObject.GetType() != typeof(Wallpaper)))
            {
                if ((currentHoldObject as WallDecoration).instanceId != -1 && (currentHoldObject as WallDecoration).storable)
                {
                    store = true;
                }
            }
        }
        mapController.mainScene.SetEditButtonActive(active, rotate, cancel, store);
        mapController.mainScene.SetEditButtonPosition(position);
    }
    #endregion 物件拖曳、設定相關

    #region 手指動作
    /// <summary>
    /// Casts into the iso world under the finger and reads up to five hits. With nothing held, any
    /// IsoGameObject hit marks the touch as being on an object. With something held, only a hit on
    /// the held object does, so touching a different object lets the finger pan instead.
    /// </summary>
    private void Began()
    {
        var worldPoint = isoWorld.TouchIsoPosition();
        var ray = isoWorld.RayFromIsoCameraToIsoPoint(worldPoint);
        IsoRaycastHit[] hit = new IsoRaycastHit[5];
        int count = IsoPhysics.RaycastNonAlloc(ray, hit);
        for (int i = 0; i < count; ++i)
        {
            var io = hit[i].collider.gameObject.GetComponentInParent<IsoGameObject>();
            if (io != null)
            {
                if (currentHoldObject != null)
                {
                    if (currentHoldObject == io)
                    {
                        isTouchingIsoGameObject = true;
                        break;
                    }
                    else
                    {
                        isTouchingIsoGameObject = false;
                    }
                }
                else
                {
                    isTouchingIsoGameObject = true;
                    break;
                }
            }
        }
        // The start point is stored only once per touch. Touch end clears it.
        if (isTouchingIsoGameObject)
        {
            if (!lastTouchIsoGameObjectPos.HasValue)
            {
                lastTouchIsoGameObjectPos = isoWorld.TouchIsoPosition();
            }
        }
    }

    /// <summary>
    /// Picks an object up on a long press, and only while nothing is held. Each stationary frame on
    /// a pickable object adds the frame time to dragCount. With enterEditModeTime 1 at 60 fps, that
    /// takes about 60 still frames. Moved frames neither add to nor reset the count; only touch end
    /// resets it.
    /// </summary>
    private void Hold()
    {
        if (Singleton<TutorialManager>.Instance.needBlockInput)
        {
            return;
        }
        if (currentHoldObject == null && isTouchingIsoGameObject && !isClickingButton && !mapController.isVisitScene)
        {
            var worldPoint = isoWorld.TouchIsoPosition();
            var ray = isoWorld.RayFromIsoCameraToIsoPoint(worldPoint);
            IsoRaycastHit hit;
            if (IsoPhysics.Raycast(ray, out hit))
            {
                var io = hit.collider.gameObject.GetComponentInParent<IsoGameObject>();
                // Walls, floors, wallpaper, floor tiles, banners, units and their subclasses,
                // pets, and objects with instanceId -7 are never picked up here.
                if (io != null && io.GetType() != typeof(Wall) && io.GetType() != typeof(Wallpaper) && io.GetType() != typeof(Floor) && io.GetType() != typeof(FloorTile) && io.GetType() != typeof(NameDecoration) && io.GetType() != typeof(Unit) && io.GetType() != typeof(Pet) && !io.GetType().IsSubclassOf(typeof(Unit)) && io.instanceId != -7)
                {
                    // In edit mode, or once a drag has happened, the object is taken at once
                    // without waiting.
                    if (dragCount >= enterEditModeTime || isDraggingIsoGameObject || mapController.isEditMode)
                    {
                        ChangeHoldObject(io);
                    }
                    else
                    {
                        dragCount += Time.deltaTime;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves the held object to the cell under the finger. When the finger is on an object but
    /// nothing is held, it instead turns the touch into a pan once the finger has moved far enough.
    /// </summary>
    private void Drag()
    {
        if (Singleton<TutorialManager>.Instance.needBlockInput)
        {
            return;
        }
        if (currentHoldObject != null && isTouchingIsoGameObject)
        {
            var worldPoint = isoWorld.TouchIsoPosition();

            // Objects with instanceId -7 and banners stay where they are while dragged over.
            if (currentHoldObject.instanceId == -7 || currentHoldObject.GetType() == typeof(NameDecoration))
            {
                return;
            }

            // The target cell is the finger point minus half the footprint, rounded and clamped to
            // the grid, so the finger stays near the footprint's middle. For example, x 5.4 with
            // sizeX 2 gives 4.4, which rounds to 4.
            int touchIsoPositionX = Mathf.Clamp(Mathf.RoundToInt(worldPoint.x - currentHoldObject.mainIsoObj.sizeX / 2), 0, mapController.maxX - 1);
            int touchIsoPositionY = Mathf.Clamp(Mathf.RoundToInt(worldPoint.y - currentHoldObject.mainIsoObj.sizeY / 2), 0, mapController.maxY - 1);
            if (currentHoldObject.GetType() == typeof(WallDecoration) || currentHoldObject.GetType().IsSubclassOf(typeof(WallDecoration)))
            {
                // Wall decorations snap to the wall the finger is nearer. If x is above y, the
                // item goes to the right wall at x = maxX-1 and faces Right; otherwise it goes to
                // the left wall at y = maxY-1 and faces Left. Cell (7,3) therefore becomes
                // (maxX-1,3). The buttons are refreshed because rotate depends on reaching the
                // corner.
                if (touchIsoPositionX > touchIsoPositionY)
                {
                    touchIsoPositionX = mapController.maxX - 1;
                    (currentHoldObject as WallDecoration).StartRotate(WallDecorationDirection.Right);
                }
                else
                {
                    touchIsoPositionY = mapController.maxY - 1;
                    (currentHoldObject as WallDecoration).StartRotate(WallDecorationDirection.Left);
                }
                SetEditButtonActive(true);
            }
            currentHoldObject.SetPositionInEditMode(touchIsoPositionX, touchIsoPositionY);
            isDraggingIsoGameObject = true;
            // After the move, wall items are set 0.3 in from their wall line. This matches the
            // lift that ChangeHoldObject gives a newly held wall item.
            if (currentHoldObject.GetType() == typeof(WallDecoration) || currentHoldObject.GetType().IsSubclassOf(typeof(WallDecoration)) || currentHoldObject.GetType() == typeof(Wallpaper))
            {
                if ((currentHoldObject as WallDecoration).currentDirection == WallDecorationDirection.Left)
                {
                    currentHoldObject.mainIsoObj.positionY = mapController.maxY - 1 - 0.3f;
                }
                else
                {
                    currentHoldObject.mainIsoObj.positionX = mapController.maxX - 1 - 0.3f;
                }
            }
        }
        else
        {
            if (lastTouchIsoGameObjectPos.HasValue)
            {
                Vector2 nowWorldPoint = isoWorld.TouchIsoPosition();
                if (Debug.isDebugBuild)
                {
                    debugText2 = (lastTouchIsoGameObjectPos - nowWorldPoint).Value.magnitude.ToString();
                }
                // Once the finger is more than one iso unit from where the touch landed, the touch
                // stops counting as on an object and Update starts panning.
                if ((lastTouchIsoGameObjectPos - nowWorldPoint).Value.magnitude > 1)
                {
                    //已經拖曳狀下 停止拖曳iso object 還原為拖曳地圖狀態
                    isTouchingIsoGameObject = false;
                }
            }
        }
    }

    /// <summary>
    /// Handles a tap with a single iso raycast. In edit mode, tapping another pickable object drops
    /// the held one and holds the tapped one. Outside edit mode, the tap is forwarded to the
    /// object's own OnClick, matching exact types only; the visit scene reacts only to
    /// MenuDecoration.
    /// </summary>
    private void Click()
    {
        var worldPoint = isoWorld.TouchIsoPosition();
        var ray = isoWorld.RayFromIsoCameraToIsoPoint(worldPoint);
        IsoRaycastHit hit;
        if (IsoPhysics.Raycast(ray, out hit))
        {
            var isoGameObject = hit.collider.gameObject.GetComponentInParent<IsoGameObject>();
            if (mapController.isEditMode)
            {
                //編輯模式點到isogameobject 先放下目前物件 設定新物件
                if (isoGameObject != null && isoGameObject.GetType() != typeof(Wall) && isoGameObject.GetType() != typeof(Wallpaper) && isoGameObject.GetType() != typeof(Floor) && isoGameObject.GetType() != typeof(FloorTile) && isoGameObject.GetType() != typeof(NameDecoration) && isoGameObject.instanceId != -7 && isoGameObject != currentHoldObject)
                {
                    if (currentHoldObject != null)
                    {
                        // An unplaced object (instanceId -1), wallpaper or a floor tile cannot be
                        // swapped by tapping, so the tap is ignored.
                        if (currentHoldObject.instanceId == -1 || currentHoldObject.GetType() == typeof(Wallpaper) || currentHoldObject.GetType() == typeof(FloorTile))
                        {
                            return;
                        }
                    }
                    Drop(isoGameObject);
                }
            }
            else
            {
                //非編輯模式直接點擊iso物件
                if (isoGameObject != null && isTouchingIsoGameObject)
                {
                    if (mapController.isVisitScene)
                    {
                        if (isoGameObject.GetType() == typeof(MenuDecoration))
                        {
                            (isoGameObject as MenuDecoration).OnClick();
                        }
                    }
                    else
                    {
                        if (isoGameObject.GetType() == typeof(InventoryDecoration))
                        {
                            (isoGameObject as InventoryDecoration).OnClick();
                        }
                        else if (isoGameObject.GetType() == typeof(FridgeDecoration))
                        {
                            (isoGameObject as FridgeDecoration).OnClick();
                        }
                        else if (isoGameObject.GetType() == typeof(SupplierDecoration))
                        {
                            (isoGameObject as SupplierDecoration).OnClick();
                        }
                        else if (isoGameObject.GetType() == typeof(MenuDecoration))
                        {
                            (isoGameObject as MenuDecoration).OnClick();
                        }
                        else if (isoGameObject.GetType() == typeof(FacilityDecoration))
                        {
                            (isoGameObject as FacilityDecoration).OnClick();
                        }
                        else if (isoGameObject.GetType() == typeof(CarMissionDecoration))
                        {
                            (isoGameObject as CarMissionDecoration).OnClick();
                        }
                        else if (isoGameObject.GetType() == typeof(NPCMissionUnit))
                        {
                            (isoGameObject as NPCMissionUnit).OnClick();
                        }
                        else if (isoGameObject.GetType() == typeof(Customer))
                        {
                            (isoGameObject as Customer).OnClick();
                        }
                        else if (isoGameObject.GetType() == typeof(NameDecoration))
                        {
                            (isoGameObject as NameDecoration).OnClick();
                        }
                        else if (isoGameObject.GetType() == typeof(RandomStaff))
                        {
                            (isoGameObject as RandomStaff).OnClick();
                        }
                        else if (isoGameObject.GetType() == typeof(Staff))
                        {
                            (isoGameObject as Staff).OnClick();
                        }
                        else if (isoGameObject.GetType() == typeof(SupplierUnit))
                        {
                            (isoGameObject as SupplierUnit).OnClick();
                        }
                        else if (isoGameObject.GetType() == typeof(Pet))
                        {
                            (isoGameObject as Pet).OnClick();
                        }
                    }
                }
            }
        }
    }
    #endregion 手指動作

    #region 設定完成
    /// <summary>
    /// Commits the held object and then switches the hold to needChangeObject. With nothing held,
    /// it reports acceptance through FillAllResponse(true). lastX and lastY are read first because
    /// later calls may move or release the object.
    /// </summary>
    public void Drop(IsoGameObject needChangeObject = null)
    {
        if (currentHoldObject != null)
        {
            int lastX = currentHoldObject.mainObjPosX;
            int lastY = currentHoldObject.mainObjPosY;
            //新手教學放置物件
            if ((Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 1 && Singleton<TutorialManager>.Instance.CurrentStep() == 3) || Singleton<TutorialManager>.Instance.CurrentStep() == 8)
            {
                Singleton<TutorialManager>.Instance.TutorialNext();
                mapController.TutorialDropIsoGameObject(currentHoldObject);
                ChangeHoldObject(null);
                RestaurantAudio.Instance.PlaySound("sound_18");
                ShakeCamera();
                return;
            }
            if (currentHoldObject.GetType() == typeof(Decoration) || currentHoldObject.GetType().IsSubclassOf(typeof(Decoration)))
            {
                //放置地毯
                if (currentHoldObject.instanceId == -7)
                {
                    // Committing the carpet writes the parked tempCarpetId into user data, resets
                    // the temp id to -1, and sends the carpet to the lowest sorting order.
                    Singleton<GameDataManager>.Instance.userData.carpetId = mapController.tempCarpetId;
                    mapController.tempCarpetId = -1;
                    currentHoldObject.SetLowestSpriteSortingOrder();
                    ChangeHoldObject(needChangeObject);
                }
                //非地毯放置
                else
                {
                    // Placement is tested at the preview coordinates for the object's current
                    // cell. If it is out of range or overlapping, Drop falls back to Cancel, which
                    // also switches to needChangeObject.
                    if (mapController.DecorationIsOutOfRangeOrIsOverLap(currentHoldObject, currentHoldObject.PreviewCoordinates(lastX, lastY)))
                    {
                        Cancel(needChangeObject);
                    }
                    else
                    {
                        mapController.DropIsoGameObject(currentHoldObject);
                        ChangeHoldObject(needChangeObject);
                        ShakeCamera();
                    }
                }
                RestaurantAudio.Instance.PlaySound("sound_18");
            }
            else if (currentHoldObject.GetType() == typeof(WallDecoration) || (currentHoldObject.GetType().IsSubclassOf(typeof(WallDecoration)) && currentHoldObject.GetType() != typeof(Wallpaper)))
            {
                if (currentHoldObject.GetType() == typeof(NameDecoration))
                {
                    // Committing the banner writes the parked tempBannerId into user data and
                    // resets the temp id to -1.
                    Singleton<GameDataManager>.Instance.userData.bannerId = mapController.tempBannerId;
                    mapController.tempBannerId = -1;
                    ChangeHoldObject(needChangeObject);
                }
                else if (mapController.WallDecorationIsOutOfRangeOrIsOverLap(currentHoldObject, currentHoldObject.PreviewCoordinates(lastX, lastY)))
                {
                    Cancel(needChangeObject);
                }
                else
                {
                    mapController.DropIsoGameObject(currentHoldObject);
                    ChangeHoldObject(needChangeObject);
                    ShakeCamera();
                }
                RestaurantAudio.Instance.PlaySound("sound_17");
            }
            else if (currentHoldObject.GetType() == typeof(Wallpaper))
            {
                // Wallpaper acts as a brush. The current wall cell is painted, then the same piece
                // steps to the next cell and stays held.
                mapController.UpdateWallpaper((currentHoldObject as Wallpaper).id, lastX, lastY, (currentHoldObject as Wallpaper).currentDirection);
                if (lastX == mapController.maxX - 1 && lastY == mapController.maxY - 1 && (currentHoldObject as Wallpaper).currentDirection == WallDecorationDirection.Left)
                {
                    (currentHoldObject as Wallpaper).StartRotate();
                    ChangeHoldObject(currentHoldObject);
                    ShakeCamera();
                }
                else if (lastX == mapController.maxX - 1)
                {
                    currentHoldObject.SetPositionInEditMode(lastX - 0.3f, Mathf.Max(lastY -= 1, 0));
                    ShakeCamera();
                }
                else if (lastY == mapController.maxY - 1)
                {
                    currentHoldObject.SetPositionInEditMode(Mathf.Min(lastX += 1, mapController.maxX - 1), lastY - 0.3f);
                    ShakeCamera();
                }
                RestaurantAudio.Instance.PlaySound("sound_17");
            }
            else if (currentHoldObject.GetType() == typeof(FloorTile))
            {
                // Floor tiles paint the same way. After painting, the tile moves to the first
                // neighbour MapController returns, so that order sets the fill path. With no
                // neighbour left, the tile is destroyed and the hold moves to needChangeObject.
                mapController.UpdateFloorTile((currentHoldObject as FloorTile).id, lastX, lastY);
                List<Node> neighbours = mapController.GetNeighboursNode(new Node(lastX, lastY));
                if (neighbours.Count > 0)
                {
                    currentHoldObject.SetPositionInEditMode(neighbours[0].x, neighbours[0].y);
                    ShakeCamera();
                }
                else
                {
                    Destroy(currentHoldObject.gameObject);
                    ChangeHoldObject(needChangeObject);
                }
                RestaurantAudio.Instance.PlaySound("sound_19");
            }
        }
        else
        {
            //menu在拖曳狀態下 當作按下全部
            mapController.FillAllResponse(true);
            ChangeHoldObject(null);
        }
    }
    #endregion 設定完成

    #region 設定按鈕相關
    /// <summary>
    /// Rotates the held object and re-holds it with isRotating true. ChangeHoldObject then skips
    /// the smoke effect and the wall push-back but still resets the drag cell and refreshes the
    /// buttons. The sound plays even with nothing held.
    /// </summary>
    public void Rotate()
    {
        if (currentHoldObject != null)
        {
            if (currentHoldObject.GetType().IsSubclassOf(typeof(Decoration)) || currentHoldObject.GetType() == typeof(Decoration))
            {
                if (currentHoldObject.GetType() == typeof(PetDecoration))
                {
                    (currentHoldObject as PetDecoration).StartRotate();
                }
                else
                {
                    (currentHoldObject as Decoration).StartRotate();
                }
                ChangeHoldObject(currentHoldObject, true);
            }
            else if (currentHoldObject.GetType() == typeof(WallDecoration) || currentHoldObject.GetType().IsSubclassOf(typeof(WallDecoration)))
            {
                (currentHoldObject as WallDecoration).StartRotate();
                ChangeHoldObject(currentHoldObject, true);
            }
        }
        RestaurantAudio.Instance.PlaySound("sound_2");
    }

    /// <summary>
    /// Undoes the held object according to how it was obtained, then switches the hold to
    /// needChangeObject. With nothing held, it reports rejection through FillAllResponse(false).
    /// </summary>
    public void Cancel(IsoGameObject needChangeObject = null)
    {
        if (currentHoldObject != null)
        {
            //還原拿出來的material tile物件
            if (currentHoldObject.GetType() == typeof(Wallpaper) || currentHoldObject.GetType() == typeof(FloorTile))
            {
                Destroy(currentHoldObject.gameObject);
                mapController.SetDecorationColliderActive(true);
            }
            //還原還沒放置的物件
            else if (currentHoldObject.instanceId == -1)
            {
                Destroy(currentHoldObject.gameObject);
            }
            //還原以放置的物件
            else
            {
                if (currentHoldObject.GetType() == typeof(Decoration) || currentHoldObject.GetType().IsSubclassOf(typeof(Decoration)))
                {
                    // Cancelling the carpet discards the parked id and respawns the carpet from
                    // the saved user data.
                    if (currentHoldObject.instanceId == -7)
                    {
                        mapController.tempCarpetId = -1;
                        mapController.SpawnCarpet(Singleton<GameDataManager>.Instance.userData);
                    }
                    else
                    {
                        // Items taken from the inventory are flagged back into it and destroyed.
                        // Facilities keep that flag on facilityInstance, and other decorations
                        // keep it on decorationInstance.
                        if ((currentHoldObject as Decoration).getFromInventory)
                        {
                            if (currentHoldObject.GetType() == typeof(FacilityDecoration))
                            {
                                (currentHoldObject as FacilityDecoration).facilityInstance.isInventory = true;
                            }
                            else
                            {
                                (currentHoldObject as Decoration).decorationInstance.isInventory = true;
                            }
                            Destroy(currentHoldObject.gameObject);
                        }
                        else
                        {
                            // An item that was already on the map is sent back through
                            // ReturnToOldPosition only when the range and overlap check at its
                            // current coordinates passes.
                            if (!mapController.DecorationIsOutOfRangeOrIsOverLap(currentHoldObject, currentHoldObject.GetCurrentCoordinates()))
                            {
                                mapController.ReturnToOldPosition(currentHoldObject);
                                ShakeCamera();
                            }
                        }
                    }
                }
                else if (currentHoldObject.GetType() == typeof(WallDecoration) || (currentHoldObject.GetType().IsSubclassOf(typeof(WallDecoration)) && currentHoldObject.GetType() != typeof(Wallpaper)))
                {
                    if (currentHoldObject.GetType() == typeof(NameDecoration))
                    {
                        // Cancelling the banner discards the parked id and respawns it from user
                        // data.
                        mapController.tempBannerId = -1;
                        mapController.SpawnNameDecoration(Singleton<GameDataManager>.Instance.userData);
                    }
                    else
                    {
                        if ((currentHoldObject as WallDecoration).getFromInventory)
                        {
                            (currentHoldObject as WallDecoration).decorationInstance.isInventory = true;
                            Destroy(currentHoldObject.gameObject);
                        }
                        else
                        {
                            if (!mapController.WallDecorationIsOutOfRangeOrIsOverLap(currentHoldObject, currentHoldObject.GetCurrentCoordinates()))
                            {
                                mapController.ReturnToOldPosition(currentHoldObject);
                                ShakeCamera();
                            }
                        }
                    }
                }
            }
            ChangeHoldObject(needChangeObject);
            RestaurantAudio.Instance.PlaySound("sound_14");
        }
        else
        {
            //menu在拖曳狀態下 當作按下全部
            mapController.FillAllResponse(false);
            ChangeHoldObject(null);
        }
    }

    /// <summary>
    /// Paints every wall cell with the held wallpaper id, or every floor cell with the held tile
    /// id, then destroys the held piece; any other held type is destroyed without painting. The
    /// backing field is cleared directly, so the setter's hide-buttons path is skipped. FreeAll and
    /// the collider reset are done here instead, and the buttons are refreshed with nothing held,
    /// so they stay visible with rotate, cancel and store off.
    /// </summary>
    public void FillAll()
    {
        if (currentHoldObject != null)
        {
            //如果手拿地磚或壁紙鋪滿他
            if (currentHoldObject.GetType() == typeof(Wallpaper))
            {
                mapController.FillAllWallpapers((currentHoldObject as Wallpaper).id);
                RestaurantAudio.Instance.PlaySound("sound_17");
            }
            else if (currentHoldObject.GetType() == typeof(FloorTile))
            {
                mapController.FillAllFloorTiles((currentHoldObject as FloorTile).id);
                RestaurantAudio.Instance.PlaySound("sound_19");
            }
            Destroy(currentHoldObject.gameObject);
            _currentHoldObject = null;
            mapController.FreeAll();
            mapController.SetDecorationColliderActive(true);
            SetEditButtonActive(true);
        }
    }

    /// <summary>
    /// Hands the object to MapController.Store, hides it rather than destroying it, then releases
    /// the hold.
    /// </summary>
    public void Store()
    {
        if (currentHoldObject != null)
        {
            mapController.Store(currentHoldObject);
            currentHoldObject.gameObject.SetActive(false);
            ChangeHoldObject(null);
            RestaurantAudio.Instance.PlaySound("sound_20");
        }
    }
    #endregion 設定按鈕相關

    /// <summary>
    /// Settles whatever is held before something else replaces it. Wallpaper and floor tiles are
    /// cancelled because Drop keeps them held to paint the next cell. Everything else is dropped,
    /// which itself falls back to Cancel when the spot is invalid.
    /// </summary>
    public void DropCheck()
    {
        if (currentHoldObject != null)
        {
            if (currentHoldObject.GetType() == typeof(Wallpaper) || currentHoldObject.GetType() == typeof(FloorTile))
            {
                Cancel();
            }
            else
            {
                Drop();
            }
        }
    }

    #region 輔助功能
    /// <summary>
    /// The single path for switching the held object. It refuses immovable targets, sets the
    /// previous object back down, lifts the new one, and finally assigns through the property so
    /// edit mode and the buttons follow.
    /// </summary>
    private void ChangeHoldObject(IsoGameObject isoGO, bool isRotating = false)
    {
        // The reset happens even when the switch is refused below. It makes CheckPosition re-run
        // placement checks for whatever is held, even if it sits on the same cell.
        lastDragX = -1;
        lastDragY = -1;
        if (isoGO != null)
        {
            if (isoGO.GetType() == typeof(Decoration) || isoGO.GetType().IsSubclassOf(typeof(Decoration)))
            {
                // An immovable target leaves the current hold unchanged. Objects with instanceId
                // -7 and banners bypass the movable flag.
                if (!(isoGO as Decoration).movable && isoGO.instanceId != -7)
                {
                    return;
                }
            }
            else if (isoGO.GetType() == typeof(WallDecoration) || isoGO.GetType().IsSubclassOf(typeof(WallDecoration)))
            {
                if (!(isoGO as WallDecoration).movable && isoGO.GetType() != typeof(NameDecoration))
                {
                    return;
                }
            }
        }
        if (currentHoldObject != null)
        {
            // The previous object is lowered back to ground height.
            currentHoldObject.mainIsoObj.positionZ = 0;
            if (!isRotating)
            {
                if ((currentHoldObject.GetType() == typeof(Decoration) || currentHoldObject.GetType().IsSubclassOf(typeof(Decoration))) && currentHoldObject.GetType() != typeof(FloorTile))
                {
                    // Putting down a floor decoration spawns a smoke effect parented to it and
                    // offset by its footprint. The horizontal offset is sizeY*2.5 when sizeX is
                    // larger, sizeY*-2.5 when sizeY is larger, and 0 when they are equal; the
                    // height offset is sizeX*10. A 2x1 footprint gives offsets of 2.5 and 20.
                    GameObject effect = Instantiate(Singleton<AssetManager>.Instance.LoadFromAssetBundle("ingameobject", "Smoke", typeof(GameObject))) as GameObject;
                    if (effect != null)
                    {
                        effect.transform.parent = currentHoldObject.transform;
                        float x = currentHoldObject.mainIsoObj.sizeX;
                        float y = currentHoldObject.mainIsoObj.sizeY;
                        float z = x > y ? y * 2.5f : x < y ? y * -2.5f : 0f;
                        float h = x * 10;
                        effect.transform.localPosition = new Vector3(currentHoldObject.mainIsoObj.transform.localPosition.x + z, currentHoldObject.mainIsoObj.transform.localPosition.y + h);
                        effect.AddComponent<AutoDestroyParticleEffect>();
                    }
                }
                else if (currentHoldObject.GetType() == typeof(WallDecoration) || currentHoldObject.GetType().IsSubclassOf(typeof(WallDecoration)))
                {
                    if (currentHoldObject.GetType() != typeof(Wallpaper) && currentHoldObject.GetType() != typeof(NameDecoration))
                    {
                        // Wall items return exactly onto their wall line, undoing the 0.3 lift.
                        if ((currentHoldObject as WallDecoration).currentDirection == WallDecorationDirection.Left)
                        {
                            currentHoldObject.mainIsoObj.positionY = mapController.maxY - 1;
                        }
                        else
                        {
                            currentHoldObject.mainIsoObj.positionX = mapController.maxX - 1;
                        }
                    }
                }
            }
        }
        if (isoGO != null)
        {
            // The new object is lifted. Floor items get positionZ 0.2 unless their instanceId is
            // -7. Wall items move 0.3 off their wall line, so with maxY 10 a left-wall item gets
            // positionY 8.7.
            if (isoGO.GetType() == typeof(Decoration) || isoGO.GetType().IsSubclassOf(typeof(Decoration)) || isoGO.GetType() == typeof(FloorTile))
            {
                if (isoGO.instanceId != -7)
                {
                    isoGO.mainIsoObj.positionZ = 0.2f;
                }
            }
            else if (isoGO.GetType() == typeof(WallDecoration) || isoGO.GetType().IsSubclassOf(typeof(WallDecoration)) || isoGO.GetType() == typeof(Wallpaper))
            {
                if (isoGO.GetType() != typeof(NameDecoration))
                {
                    if ((isoGO as WallDecoration).currentDirection == WallDecorationDirection.Left)
                    {
                        isoGO.mainIsoObj.positionY = mapController.maxY - 1 - 0.3f;
                    }
                    else
                    {
                        isoGO.mainIsoObj.positionX = mapController.maxX - 1 - 0.3f;
                    }
                }
            }
        }
        currentHoldObject = isoGO;
    }

    /// <summary>
    /// While an object is held, rounds its position to a cell each frame. It asks MapController to
    /// validate the cell only when the cell changes or after a reset to -1,-1; moving from 4.4 to
    /// 4.6 changes the cell from 4 to 5 and triggers one check. The edit buttons follow the object
    /// every frame.
    /// </summary>
    private void CheckPosition()
    {
        if (currentHoldObject != null)
        {
            var xIndex = Mathf.RoundToInt(currentHoldObject.mainIsoObj.position.x);
            var yIndex = Mathf.RoundToInt(currentHoldObject.mainIsoObj.position.y);
            if ((lastDragX == -1 && lastDragY == -1) || (xIndex != lastDragX || yIndex != lastDragY))
            {
                if (currentHoldObject.GetType() == typeof(Wallpaper) || currentHoldObject.GetType() == typeof(FloorTile))
                {
                    mapController.CheckWallpaperFloorTilePoision(currentHoldObject, xIndex, yIndex);
                }
                else
                {
                    mapController.CheckDecorationPoision(currentHoldObject, xIndex, yIndex);
                }
                lastDragX = xIndex;
                lastDragY = yIndex;
            }
            var buttonPos = worldCamera.WorldToViewportPoint(currentHoldObject.mainIsoObj.transform.position);
            mapController.mainScene.SetEditButtonPosition(buttonPos);
        }
    }

    private void TouchCamera()
    {
        if (Singleton<TutorialManager>.Instance.needBlockInput)
        {
            return;
        }
        if (worldCamera != null)
        {
            // One finger pans unless an object is being dragged. The first pan frame only records
            // the position.
            if (Input.touchCount == 1)
            {
                //單指拖曳地圖
                if (!isDraggingIsoGameObject)
                {
                    if (!lastTouchCameraPos.HasValue)
                    {
                        lastTouchCameraPos = Input.GetTouch(0).position;
                    }
                    else
                    {
                        Vector2 newTouchCameraPos = Input.GetTouch(0).position;
                        // Pixel movement is scaled to world units, since the view spans
                        // 2*orthographicSize units over pixelHeight pixels. With size 100 and 1000
                        // pixels, a 50-pixel swipe right gives (-50,0)*0.2 = (-10,0), so the
                        // camera moves left and the map follows the finger. TransformDirection
                        // maps the offset onto the camera's own axes.
                        worldCamera.transform.position += worldCamera.transform.TransformDirection((Vector3)((lastTouchCameraPos - newTouchCameraPos) * worldCamera.orthographicSize / worldCamera.pixelHeight * 2f));
                        lastTouchCameraPos = newTouchCameraPos;
                    }
                }
                else
                {
                    // Clearing the anchor lets panning resume later without a jump.
                    lastTouchCameraPos = null;
                }
            }
            else if (Input.touchCount == 2 && !isDraggingIsoGameObject)
            {
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);

                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                // The difference is positive when the fingers close, which enlarges
                // orthographicSize and zooms out. Distances of 200 then 220 give -20, and with
                // zoomSpeed 0.5 the size drops by 10, zooming in. The size is then held between 80
                // and 300.
                float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

                if (worldCamera.orthographic)
                {
                    worldCamera.orthographicSize += deltaMagnitudeDiff * zoomSpeed;
                    worldCamera.orthographicSize = Mathf.Clamp(worldCamera.orthographicSize, 80f, 300f);
                }
            }
        }
    }

    private void ShakeCamera()
    {
        if (worldCamera != null)
        {
            // DOTween shakes the camera for one second as feedback after a placement.
            worldCamera.DOShakePosition(1);
        }
    }
    #endregion 輔助功能
}
