/*
 * Sends clicks from a panel of edit buttons to the InputController by button name, and switches
 * the Rotate, FillAll and Store buttons between interactable and not.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EditButton : MonoBehaviour
{
    public InputController inputController;

    public RectTransform rt;

    private List<Button> btnList = new List<Button>();

    void Awake()
    {
        if (rt == null)
        {
            rt = transform.GetComponent<RectTransform>();
        }

        // Buttons are gathered once; buttons added later, or inactive at this point, are left out
        // of the Set methods.
        btnList = transform.GetComponentsInChildren<Button>().ToList();
    }

    public void EditBtnClick(Button button)
    {
        // Set before dispatch, even for unknown button names.
        inputController.isClickingButton = true;
        // Dispatch relies on GameObject names matching these strings exactly.
        switch (button.name)
        {
            case "Drop":
                inputController.Drop(null);
                break;
            case "Rotate":
                inputController.Rotate();
                break;
            case "Cancel":
                inputController.Cancel(null);
                break;
            case "FillAll":
                inputController.FillAll();
                break;
            case "Store":
                inputController.Store();
                break;
            default:
                Debug.Log("No this button (" + button.name + ").");
                break;
        }
    }

    public void SetRotateButtonActive
    (
        bool active
    )
    {
        foreach (var b in btnList)
        {
            // Every collected button with this name is updated, and interactable is assigned only
            // when it differs.
            if (b.name == "Rotate" && b.interactable != active)
                b.interactable = active;
        }
    }

    public void SetFillAllButtonActive
    (
        bool active
    )
    {
        foreach (var b in btnList)
        {
            if (b.name == "FillAll" && b.interactable != active)
                b.interactable = active;
        }
    }

    public void SetStoreButtonActive
    (
        bool active
    )
    {
        foreach (var b in btnList)
        {
            if (b.name == "Store" && b.interactable != active)
                b.interactable = active;
        }
    }
}
