/*
 * Places the supplier object on the map and reads staff standing spots from its prefab. Each
 * SetPosition rebuilds the StaffPosition list by scanning cell children whose names contain
 * "Staff". Other code reads that list to find free spots, spawn tiles and reachability from
 * tables. Clicking outside edit mode opens the supplier page, subject to the tutorial's supplier
 * step.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using SolneNo.UI_Page;
using Dorretra.Network;

public class SupplierDecoration : Decoration
{
    private List<StaffPosition> staffPositionList = new List<StaffPosition>();

    protected override void Awake()
    {
        base.Awake();
        instanceId = -2;        
    }

    public void Init(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.LeftTop)
    {
        // Sets the decoration movable but never storable, after the base Init.
        Init(_x, _y, _dir, true, true);
        movable = true;
        storable = false;
    }

    public override void SetPosition(int newX, int newY, DecorationDirection newDirection)
    {
        base.SetPosition(newX, newY, newDirection);
        // Rebuilt on every placement, after the base has applied the new position and direction.
        SetStaffPositionList();
    }

    private void SetStaffPositionList()
    {
        staffPositionList.Clear();

        for (int x = 0; x < Mathf.RoundToInt(mainIsoObj.sizeX); x++)
        {
            for (int y = 0; y < Mathf.RoundToInt(mainIsoObj.sizeY); y++)
            {
                // Cells are children named "x,y", and a child whose name contains "Staff" becomes
                // a position; Staff_LeftTop under "1,0" gives offset (1,0) facing LeftTop. The
                // text after "Staff_" must parse as a DecorationDirection, or Enum.Parse throws.
                Transform t = mainIsoObj.transform.FindChildRecursively(x + "," + y);
                if (t != null)
                {
                    foreach (Transform child in t.transform)
                    {
                        if (child.name.Contains("Staff"))
                        {
                            string dir_str = child.name.Replace("Staff_", string.Empty);
                            staffPositionList.Add(new StaffPosition(x, y, (DecorationDirection)Enum.Parse(typeof(DecorationDirection), dir_str), this));
                        }
                    }
                }
            }
        }
    }

    public List<StaffPosition> GetStaffPositionList()
    {
        // Returns the live list, which the next SetPosition clears and refills.
        return staffPositionList;
    }

    public StaffPosition GetAvaiableStaffPosition()
    {
        // Returns the first free position in scan order (x outer, y inner), or null when all are
        // taken or none exist.
        foreach (StaffPosition staffPosition in staffPositionList)
        {
            if (staffPosition.available)
            {
                return staffPosition;
            }
        }
        return null;
    }

    public void ResetStaffPosition()
    {
        foreach (StaffPosition staffPosition in staffPositionList)
        {
            // Marks every position free again.
            staffPosition.available = true;
        }
    }

    public Node GetAvailableStaffWalkNode()
    {
        List<Node> neighbourNodes = new List<Node>();

        foreach(StaffPosition staffPosition in staffPositionList)
        {
            List<Node> l = mapController.GetNeighboursNode(new Node(staffPosition.mapX, staffPosition.mapY));
            neighbourNodes.AddRange(l);
        }

        // Returns the first neighbour tile of any staff position whose grid-map index is 0, or
        // null. A neighbour shared by two positions may be listed twice, but only the first match
        // counts.
        Node spawnNode = neighbourNodes.Find((node) => { return mapController.GetGridMapIndex(node.x, node.y) == 0; });

        if (spawnNode != null)
        {
            return spawnNode;
        }
        else
        {
            return null;
        }
    }

    protected override void Update()
    {
        // Animator state is set every frame: Anim1 in edit mode, Anim2 otherwise.
        SetAnimatiorState(mapController.isEditMode ? AnimatorState.Anim1 : AnimatorState.Anim2);
    }

    public override void OnClick()
    {
        base.OnClick();

        // During the tutorial, clicks do nothing unless the current step is Supplier.
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep != (int)TutorialManager.TutorialStep.Supplier)
            return;

        if (!mapController.isEditMode)
        {
            if (soundName.Length > 0)
                RestaurantAudio.Instance.PlaySound(soundName);

            if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == (int)TutorialManager.TutorialStep.Supplier)
            {
                // Sub-step 2 advances the tutorial and still opens the page. At sub-step 8 the
                // click is swallowed, and the supplier unit's own click advances it instead.
                if (Singleton<TutorialManager>.Instance.CurrentStep() == 2)
                {
                    Singleton<TutorialManager>.Instance.TutorialNext();
                }
                else if (Singleton<TutorialManager>.Instance.CurrentStep() == 8)
                {
                    return;
                }
            }

            mapController.mainScene.OpenPage(PageManager.pageResourcesPath + "SupplierPage", PageTransitionAniType.PlayTogether, false);
        }
    }
}
