/*
 * Runs a category-based character editor: category buttons choose which HumanoidEditorCategory is
 * open, and that category's settings decide whether an item selector, a color selector or both are
 * shown, and on which panel. The chosen item id and color for every category live in
 * SetUpsPerCategory, indexed by category. Each change is reported through OnUpdateSelectedItem, or
 * through OnUpdateSkinColor for categories without items. Callers must call LoadAvailableItems and
 * then SetInitialCharacterSetUp; until items are loaded, most handlers log and return. Item
 * thumbnails in the selector's two page containers are recolored with the current skin and hair
 * colors through ReplaceSpriteColors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrivaNia.UI
{
	public class HumanoidCharacterEditor : MonoBehaviour
	{
		[Header("Editor Placements")]
		[SerializeField]
		private RectTransform mainEditorPanel;
		[SerializeField]
		private RectTransform secondaryEditorPanel;

		[Header("Custom Components")]
		[SerializeField]
		private CategoryButtonGroup categoryButtonGroup;
		[SerializeField]
		private ItemSelectorMenu itemSelectorMenu;
		[SerializeField]
		private ColorSelector colorSelector;

		[Header("Settings")]
		[SerializeField]
		private EditorCategorySettings[] categoriesSettings;
		[SerializeField]
		private ExpressionsProbabilities expressionsProbabilities = new ExpressionsProbabilities();

		private Dictionary<HumanoidEditorCategory, List<CharacterItemData>> availableCategoryItems = null;
		/// <summary>
		/// Color replacers for each selector page container, cached once in Start so that
		/// recoloring a page does not search the hierarchy again.
		/// </summary>
		private Dictionary<RectTransform, ReplaceSpriteColors[]> itemsColorReplacers = new Dictionary<RectTransform, ReplaceSpriteColors[]>();

		private HumanoidEditorCategory currentCategory;

		public event Action<CharacterItemData, Color?> OnUpdateSelectedItem;
		public event Action<Color> OnUpdateSkinColor;

		public CharacterEditorItemSetUp[] SetUpsPerCategory { get; private set; }

		private void OnValidate()
		{
			// Array.Resize keeps existing entries and pads or trims the rest, so after any
			// Inspector edit the array has exactly one slot per category.
			Array.Resize( ref categoriesSettings, (int)HumanoidEditorCategory.COUNT );
			expressionsProbabilities.MakeValid();
		}

		private void Start()
		{
			RectTransform current = itemSelectorMenu.CurrentPageContainer;
			RectTransform following = itemSelectorMenu.FollowingPageContainer;

			// Only the replacers found here are ever recolored; children added to the pages later
			// are not picked up.
			itemsColorReplacers.Add(current, current.GetComponentsInChildren<ReplaceSpriteColors>());
			itemsColorReplacers.Add(following, following.GetComponentsInChildren<ReplaceSpriteColors>());

			categoryButtonGroup.OnSelectionChanged += OnChangeCategory;
			itemSelectorMenu.OnSelectionChanged += OnChangeItemSelection;
			colorSelector.OnColorSelected += OnChangeColor;
		}

		private void OnDestroy()
		{
			categoryButtonGroup.OnSelectionChanged -= OnChangeCategory;
			itemSelectorMenu.OnSelectionChanged -= OnChangeItemSelection;
			colorSelector.OnColorSelected -= OnChangeColor;
		}

		private ReplaceSpriteColors[] GetCorrespondingColorReplacers( RectTransform targetContainer)
		{
			// Returns null for a container that was not cached in Start.
			ReplaceSpriteColors[] replacers = null;
			if (itemsColorReplacers.ContainsKey( targetContainer ))
			{
				replacers = itemsColorReplacers[targetContainer];
			}
			return replacers;
		}

		/// <summary>
		/// Selector and color events carry no category, so these wrappers apply them to the
		/// category that is open.
		/// </summary>
		private void OnChangeItemSelection( IMenuItemData itemData )
		{
			OnChangeItemSelection( itemData as CharacterItemData, currentCategory );
		}
		private void OnChangeColor(Color color)
		{
			OnChangeColor( color, currentCategory );
		}

		private void LoadCurrentSetUps()
		{
			// Body is applied first and skipped in the loop below. For each category the saved
			// item id is looked up, and the first available item is used when that id is not in
			// the list.
			List<CharacterItemData> availableBodies = availableCategoryItems[HumanoidEditorCategory.Body];

			// Load Body
			if (availableBodies != null && availableBodies.Count > 0)
			{
				var bodySetUp = availableBodies.Find( b => b.id == SetUpsPerCategory[(int)HumanoidEditorCategory.Body].itemId );
				if (bodySetUp == null)
				{
					bodySetUp = availableBodies[0];
				}
				OnChangeItemSelection( bodySetUp, HumanoidEditorCategory.Body );
			}

			// Load others
			for (int category = 0; category < categoriesSettings.Length; category++)
			{
				if (category == (int)HumanoidEditorCategory.Body)
				{
					continue;
				}

				if (categoriesSettings[category].hasMainSelector)
				{
					List<CharacterItemData> availableItemSelection = availableCategoryItems[(HumanoidEditorCategory)category];
					// Load item
					if (availableItemSelection != null && availableItemSelection.Count > 0)
					{
						var itemSetUp = availableItemSelection.Find( item => item.id == SetUpsPerCategory[category].itemId );
						if (itemSetUp == null)
						{
							itemSetUp = availableItemSelection[0];
						}
						OnChangeItemSelection( itemSetUp, (HumanoidEditorCategory)category );
					}
				}

				// Load color
				if (categoriesSettings[category].standardColors != null)
				{
					// A missing saved color is replaced by the first standard color and written
					// back; SetUpColorSelector and ColorizeItems rely on this, since they read
					// itemColor.Value.
					if (SetUpsPerCategory[category].itemColor == null)
					{
						SetUpsPerCategory[category].itemColor = categoriesSettings[category].standardColors.colors[0];
					}
					OnChangeColor( SetUpsPerCategory[category].itemColor.Value, (HumanoidEditorCategory)category );
				}
			}
		}

		private void ResetCategorySelected()
		{
			int firstCategory = 0;
			// After the button selection is moved, the panel for category 0 is built by calling
			// OnChangeCategory directly.
			categoryButtonGroup.ChangeSelection( firstCategory, false );
			OnChangeCategory( firstCategory );
		}

		private void SetUpCategoryEditor(EditorCategorySettings categorySettings)
		{
			if (availableCategoryItems == null)
			{
				Debug.Log( "Cannot set up the category because no items have been loaded yet.", this.gameObject );
				return;
			}

			// Each selector is hidden when the open category does not use it.
			itemSelectorMenu.gameObject.SetActive( categorySettings.hasMainSelector );
			colorSelector.gameObject.SetActive( categorySettings.standardColors != null );

			if (categorySettings.hasMainSelector)
			{
				SetUpItemSelector();
			}

			if (categorySettings.standardColors != null)
			{
				SetUpColorSelector( categorySettings.hasMainSelector );
			}
		}

		private void SetUpItemSelector()
		{
			// Same set up as the editor in general.
			itemSelectorMenu.transform.SetParent( mainEditorPanel, false );

			List<CharacterItemData> items = availableCategoryItems[currentCategory];

			// FindIndex returns -1 when the saved id is not in the list.
			int indexSelectedItem = items.FindIndex( item => item.id == SetUpsPerCategory[(int)currentCategory].itemId );

			bool itemsAreColorizeable = categoriesSettings[(int)currentCategory].canBeTinted;

			itemSelectorMenu.RemoveAllNavigationListeners();
			itemSelectorMenu.LoadItems( items, indexSelectedItem );

			if (itemsAreColorizeable)
			{
				SetItemsColorizable( items );
			}
			else
			{
				SetItemsNonColorizable( items );
			}
		}

		private void SetUpColorSelector(bool alsoHasMainSelector)
		{
			// When an item selector takes the main panel, the color selector moves to the
			// secondary panel.
			RectTransform parent = alsoHasMainSelector ? secondaryEditorPanel : mainEditorPanel;
			colorSelector.transform.SetParent( parent, false );
			colorSelector.StandardColors = categoriesSettings[(int)currentCategory].standardColors.colors;
			colorSelector.SetSelectedColor( SetUpsPerCategory[(int)currentCategory].itemColor.Value );
		}

		private void SetItemsColorizable( List<CharacterItemData> items)
		{
			// Color current and following page and change colors on navigation
			itemSelectorMenu.OnMenuNavigated += (() => { ColorizeItems( items, itemSelectorMenu.FollowingPageContainer ); });
			ColorizeItems( items, itemSelectorMenu.CurrentPageContainer );
		}

		private void SetItemsNonColorizable( List<CharacterItemData> items)
		{
			// Clears the cached materials on every cached replacer of both pages, so the
			// thumbnails show without the skin and hair tint.
			foreach (var itemColorReplacers in itemsColorReplacers)
			{
				for (int colorReplacer = 0; colorReplacer < itemColorReplacers.Value.Length; colorReplacer++)
				{
					itemColorReplacers.Value[colorReplacer].ResetCachedMaterials();
				}
			}
		}

		private void ColorizeItems( List<CharacterItemData> items, RectTransform targetContainer)
		{
			// Skin colour comes from set-up 0 and hair colour from set-up 2; both must already
			// have a value.
			Color skinColor = SetUpsPerCategory[(int)HumanoidEditorCategory.Skin].itemColor.Value;
			Color hairColor = SetUpsPerCategory[(int)HumanoidEditorCategory.Head].itemColor.Value;

			ReplaceSpriteColors[] replacers = GetCorrespondingColorReplacers( targetContainer );
			itemSelectorMenu.GetCurrentPageDisplayRange( out int firstIndex, out int maxAmountToDraw);

			// Walks the page's items and the replacers side by side and stops at whichever runs
			// out first. With firstIndex 8, maxAmountToDraw 4 and 6 replacers, items 8 to 11 go to
			// replacers 0 to 3.
			for (int displayedItem = 0, itemIndex = firstIndex; displayedItem < replacers.Length && itemIndex < firstIndex + maxAmountToDraw; displayedItem++, itemIndex++)
			{
				// Only head and body items carry a mask; other categories are recolored with a
				// null mask.
				Sprite mask = null;
				switch (currentCategory)
				{
					case HumanoidEditorCategory.Head:
						mask = (items[itemIndex] as CharacterHeadItemData).mask;
						break;
					case HumanoidEditorCategory.Body:
						mask = (items[itemIndex] as CharacterBodyItemData).mask;
						break;
				}
				replacers[displayedItem].ResetCachedMaterials();
				replacers[displayedItem].SetMask( mask );
				replacers[displayedItem].ReplaceColors( skinColor, hairColor );
			}
		}

		private void OnChangeCategory( int categoryIndex)
		{
			currentCategory = (HumanoidEditorCategory)categoryIndex;
			SetUpCategoryEditor( categoriesSettings[categoryIndex] );
		}

		private void OnChangeItemSelection(CharacterItemData characterItemData, HumanoidEditorCategory category)
		{
			if (availableCategoryItems == null)
			{
				Debug.Log( "Cannot change the item for the category because no items have been loaded yet.", this.gameObject );
				return;
			}

			// The event carries a null color because only the item changed.
			SetUpsPerCategory[(int)category].itemId = characterItemData.id;
			OnUpdateSelectedItem?.Invoke( characterItemData, null );
		}

		private void OnChangeColor(Color color, HumanoidEditorCategory category)
		{
			if (availableCategoryItems == null)
			{
				Debug.Log( "Cannot change the color for the category because no items have been loaded yet.", this.gameObject );
				return;
			}

			SetUpsPerCategory[(int)category].itemColor = color;
			// Only recolor body parts
			if (categoriesSettings[(int)category].hasMainSelector)
			{
				List<CharacterItemData> items = availableCategoryItems[category];
				CharacterItemData selectedItem = items.Find( item => item.id == SetUpsPerCategory[(int)category].itemId );

				// Thumbnails are recolored only when the changed category is the open one, whose
				// items are on the current page. The selected item is then sent again with the new
				// color, and it can be null if its id is not in the list.
				if (category == currentCategory)
				{
					ColorizeItems( items, itemSelectorMenu.CurrentPageContainer );
				}
				OnUpdateSelectedItem?.Invoke( selectedItem, color );
			}
			// Other parts that are global.
			else
			{
				OnUpdateSkinColor?.Invoke( color );
			}
		}

		public void LoadAvailableItems( Dictionary<HumanoidEditorCategory, List<CharacterItemData>> categoryItems )
		{
			// A dictionary without one list per category is rejected, and any items loaded before
			// stay in use.
			if (categoryItems.Count != categoriesSettings.Length)
			{
				Debug.LogWarning( "There is a missmatch between the length of the categories and the items per category provided.", this.gameObject );
				return;
			}

			availableCategoryItems = categoryItems;
		}

		public void SetInitialCharacterSetUp( CharacterEditorItemSetUp[] setUpsPerCategory )
		{
			if (availableCategoryItems == null)
			{
				Debug.Log( "Cannot set initial set up because no items have been loaded yet.", this.gameObject );
				return;
			}

			SetUpsPerCategory = setUpsPerCategory;
			// COUNT matches no real category, so color changes made while the set-ups load skip
			// the thumbnail recoloring in OnChangeColor. ResetCategorySelected then opens category
			// 0.
			currentCategory = HumanoidEditorCategory.COUNT;

			LoadCurrentSetUps();
			ResetCategorySelected();
		}

		public void CreateRandomSetUp()
		{
			// For the open category, the random pick goes through the visible selector widgets so
			// the panel shows it; other categories are updated directly.
			for (int category = 0; category < categoriesSettings.Length; category++)
			{
				List<CharacterItemData> items = availableCategoryItems[(HumanoidEditorCategory)category];
				Color[] colors = (categoriesSettings[category].standardColors != null) ? categoriesSettings[category].standardColors.colors : null;
				// Current editing panel
				bool shouldLoadUIPanels = (category == (int)currentCategory);

				if (categoriesSettings[category].hasMainSelector)
				{
					if (items != null && items.Count > 0)
					{
						CharacterItemData item;
						if (category == (int)HumanoidEditorCategory.Expression)
						{
							// The expression item is taken at the index equal to the drawn
							// expression's enum value, so that list must be ordered like
							// CharacterExpression.
							CharacterExpression characterExpression = expressionsProbabilities.GetRandomBasedOnProbabilities();
							item = items[(int)characterExpression];
						}
						else
						{
							// Random.Range with int arguments excludes the maximum, so with 5
							// items the index is 0 to 4.
							item = items[UnityEngine.Random.Range( 0, items.Count )];
						}

						if (shouldLoadUIPanels)
						{
							itemSelectorMenu.SetCurrentlySelected( item );
						}
						else
						{
							OnChangeItemSelection( item, (HumanoidEditorCategory)category );
						}
					}
				}

				if (categoriesSettings[category].standardColors != null && colors != null && colors.Length > 0)
				{
					Color color = colors[UnityEngine.Random.Range( 0, colors.Length )];

					if (shouldLoadUIPanels)
					{
						colorSelector.SetSelectedColor( color );
					}
					else
					{
						OnChangeColor( color, (HumanoidEditorCategory)category );
					}
				}
			}
		}
	}
}
