/*
 * Shows one staff skill row. Assigning staffSkill fills in the icon and description, and isUnlock
 * toggles the lock overlay and greys the icon; StaffPage sets both for every skill each time it
 * shows a staff.
 */
using UnityEngine;
using UnityEngine.UI;

public class StaffSkillItem : MonoBehaviour
{
    public Text textDesc;
    public Image imageIcon;
    public Transform lockContent;

    private StaffSkillData _staffSkill;
    public StaffSkillData staffSkill
    {
        get
        {
            return _staffSkill;
        }
        set
        {
            // A null assignment is ignored, so the row keeps showing the previous skill.
            if (value != null)
            {
                _staffSkill = value;
                UpdateContent();
            }
        }
    }

    public bool isUnlock
    {
        set
        {
            lockContent.gameObject.SetActive(!value);
            imageIcon.color = value ? Color.white : Color.grey;
        }
    }

    public int skillIndex
    {
        set
        {
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }

    void UpdateContent()
    {
        imageIcon.sprite = _staffSkill.spriteIcon;
        textDesc.text = _staffSkill.GetSkillDesc();
    }
}
