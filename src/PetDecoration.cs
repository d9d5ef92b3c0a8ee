/*
 * Wraps a pet in a placeable decoration: setup finds the child iso object whose name contains
 * "Pet", takes it out of isoObjList and adds a Pet component to it. Edit-mode broadcasts switch
 * the pet between a parked state and a free state. When parked it is idle inside the decoration,
 * and the decoration's collider is active. When free it is parented to the scene and walking, with
 * its own collider active.
 */
using System.Collections.Generic;
using IsoTools;
using IsoTools.Physics;
using SolneNo.UI_Page;
using UnityEngine;

public class PetDecoration : Decoration
{
    private Pet _pet;
    private Transform _petContainer;
	private IsoBoxCollider _isoBoxCollider;
    public PetDecoration ()
    {
    }
    protected override void Awake() {
        base.Awake();
        SimpleBroadcastEvent.eventOnSetEditMode += OnSetEditMode;
    }

    void OnDestroy () {
        SimpleBroadcastEvent.eventOnSetEditMode -= OnSetEditMode;
    }

    public void Init (DecorationInstanceData _decorationInstance) {
		decorationInstance = _decorationInstance;
        decorationInstance.isInventory = false;
        Init(_decorationInstance.x, _decorationInstance.y, _decorationInstance.direction);
    }
    public void Init(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.LeftBottom)
    {
        Init(_x, _y, _dir, true, true);
        SetupPet(_x, _y, _dir);

        if (_isoBoxCollider == null) {
            _isoBoxCollider = mainIsoObj.GetComponent<IsoBoxCollider>();
        }

        // Runs after SetupPet has created _pet, so the pet starts in the state that matches the
        // current mode.
        OnSetEditMode(mapController.isEditMode);
    }

    private void SetupPet(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.LeftBottom)
    {
        IsoObject isoObject = null;
        foreach (var item in isoObjList) {
            // A child whose name contains "Pet" is required; when several match, the last one is
            // used.
            if (item.name.Contains("Pet")) { isoObject = item; }
        }

        isoObjList.Remove(isoObject);
        
        _petContainer = isoObject.transform.parent;
        _pet = isoObject.gameObject.AddComponent<Pet>();
        // The pet id is the decoration id modulo 90000; for example, 90012 gives 12.
        _pet.Init(_x, _y, decorationInstance != null ? decorationInstance.decorationId % 90000 : id % 90000);
        _pet.SetPosition(_x, _y);
        _pet.ChangeDirection(_dir);
    }

    public void StartRotate () {
        base.StartRotate();
        _pet.ChangeDirection(currentDirection);
    }

    public override void SetPosition(int newX, int newY, DecorationDirection newDirection)
    {
        base.SetPosition(newX, newY, newDirection);
    }


    public void SetPositionInEditMode(float newX, float newY)
    {
        base.SetPositionInEditMode(newX, newY);
    }

	void OnSetEditMode(bool edit){
		if(edit){
			_pet.SetAnimation(Pet.PetAnimationStatus.Idle);
			_pet.SetPosition(posX, posY);
			_pet.ChangeDirection(currentDirection);
			_pet.transform.SetParent(_petContainer);
		}else{
			_pet.SetPosition(posX, posY);
			// Recomputing reachable tiles also starts the walk when more than one tile is found.
			_pet.ResetWalkableNode();
			_pet.transform.SetParent(mapController.sceneTransform);
		}
		_pet.SetIsoBoxColliderEnable(!edit);
		_isoBoxCollider.enabled = edit;
	}
}
