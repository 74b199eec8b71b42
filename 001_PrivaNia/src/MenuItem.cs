/*
 * Fills a menu entry's optional icon, label and new-item badge from an IMenuItemData.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PrivaNia {
    public class MenuItem : MonoBehaviour {
        [Header("UI References")]
        [SerializeField]
        protected Image itemIcon;
        
        [SerializeField]
        protected TMP_Text itemText;

        [SerializeField]
        protected GameObject newSign;

        public virtual void SetMenuItemData(IMenuItemData menuItemData) {
            Sprite itemSprite = menuItemData.GetItemSprite();
            string itemName = menuItemData.GetItemText();
            bool isNew = menuItemData.IsNew();

            // A null sprite or an empty name keeps whatever the icon or label already showed,
            // while the badge is always set to match IsNew.
            if (itemIcon && itemSprite != null) {
                itemIcon.sprite = itemSprite;
            }

            if (itemText && !string.IsNullOrEmpty(itemName)) {
                itemText.text = itemName;
            }

            if (newSign) {
                newSign.SetActive(isNew);
            }
        }
    }
}
