/*
 * Unity view for the add-character screen. It turns clicks on each StoryCharacterElement into
 * slot-index events for AddCharacterPresenter. It also carries out the presenter's requests to
 * fill or empty slots, toggle Continue, and raise confirmation and error events. Slot indexes come
 * from an element's position in storyCharacterElements, so the order of that array defines the
 * slot numbers shared with the presenter's character array. The story edition and characters data
 * are read when the presenter is created. On finalization, the presenter's Output, when set,
 * replaces the stored characters data.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using PrivaNia.UI;

namespace PrivaNia.Presentation
{
	public class AddCharacterView : View<AddCharacterPresenter, AddCharacterScreen, AddCharacterEndMessage>,
		IThrowErrorView, IThrowConfirmationView
	{
		[Header("Add Character")]
		[SerializeField] private StoryCharacterElement[] storyCharacterElements;
		[SerializeField] private Button continueButton;
		[SerializeField] private Button returnButton;

		[Header("Input & Output Data")]
		[SerializeField] private StoryEditionData storyEditionData;
		[SerializeField] private StoryCharactersData storyCharactersData;

		[Header("Confirmation Data")]
		[SerializeField] private ConfirmationData returnConfirmation;
		[SerializeField] private ConfirmationData removeCharacterConfirmation;

		[Header("Error Data")]
		[SerializeField] private ErrorData deleteCharacterError;

        public event Action<int> OnAddCharacterSelected;
        public event Action<int> OnEditCharacterSelected;
        public event Action<int> OnRemoveCharacterSelected;
		public event Action OnContinued;
		public event Action OnReturnedSelected;
		public event Action<ErrorData, string[]> OnErrorThrown;
		public event Action<ConfirmationData> OnConfirmationThrown;

		#region View Implementation

		protected override void OnInitialize()
		{
			presenter = new AddCharacterPresenter(this, storyEditionData.data, storyCharactersData.data);
		}

		protected override void OnFinalize()
		{
			// Output stays null until the presenter handles continue, add, edit or a confirmed
			// return. Finalizing without an Output leaves the stored characters data as it was.
			if(presenter.Output != null)
			{
				storyCharactersData.data = presenter.Output;
			}
		}

		protected override void OnStart()
		{
			continueButton.onClick.AddListener(OnContinue);
			returnButton.onClick.AddListener(OnSelectReturn);
			AddStoryCharacterElementsListeners();
		}

		protected override void OnDestruction()
		{
			continueButton.onClick.RemoveListener(OnContinue);
			returnButton.onClick.RemoveListener(OnSelectReturn);
			RemoveStoryCharacterElementsListeners();
		}

		#endregion // View Implementation

		#region Public Methods

		public void LoadAddedCharacters(CharacterData[] addedCharacters)
		{
			// Iterates over the elements, so the character array must be at least as long as the
			// element array; a null array leaves every slot empty.
			for(int i = 0; i < storyCharacterElements.Length; ++i)
			{
				if(addedCharacters?[i] != null)
				{
					// A filled slot shows the character's sheet name, body type, thumbnail and
					// full-body sprite.
					string characterName = addedCharacters[i].sheetData.name;
					BodyType bodyType = addedCharacters[i].bodyType;
					Sprite thumbnailSprite = addedCharacters[i].thumbnailSprite;
					Sprite fullBodySprite = addedCharacters[i].fullBodySprite;
					storyCharacterElements[i].SetCharacterPreview(characterName, bodyType, thumbnailSprite, fullBodySprite);
				}
				else
				{
					storyCharacterElements[i].SetPreviewEmpty();
				}
				// The edit button is active only for filled slots.
				storyCharacterElements[i].SetEditCharacterButtonActive(addedCharacters?[i] != null);
			}
		}

		public void SetContinueButtonInteractable(bool interactable)
		{
			continueButton.interactable = interactable;
		}

		/// <summary>
		/// Sets the edit-sheet button on every slot at once to the same state.
		/// </summary>
		public void SetEditSheetsAvailability(bool areAvailable)
		{
			for(int i = 0; i < storyCharacterElements.Length; ++i)
			{
				storyCharacterElements[i].SetEditSheetButtonActive(areAvailable);
			}
		}

		/// <summary>
		/// Display return confirmation and call action if accepted.
		/// </summary>
		/// <param name="onAccept">Action to complete.</param>
		public void ShowReturnConfirmation(Action onAccept)
		{
			// Each call overwrites the accept action on the shared confirmation data, so only the
			// latest callback runs when the confirmation is accepted.
			returnConfirmation.acceptAction = new UnityAction(() => { onAccept?.Invoke(); });
			OnConfirmationThrown?.Invoke(returnConfirmation);
		}

		/// <summary>
		/// Display remove character confirmation and call action if accepted.
		/// </summary>
		/// <param name="onAccept">Action to complete.</param>
		public void ShowRemoveCharacterConfirmation(Action onAccept)
		{
			// Like the return confirmation, this replaces any earlier accept action, so the
			// accepted removal uses the index from the most recent request.
			removeCharacterConfirmation.acceptAction = new UnityAction(() => { onAccept?.Invoke(); });
			OnConfirmationThrown?.Invoke(removeCharacterConfirmation);
		}

		public void RemoveCharacterFromSlot(int slotIndex)
		{
			// Only the preview is cleared here, and the slot's edit button state is left
			// unchanged.
			storyCharacterElements[slotIndex].SetPreviewEmpty();
		}

		public void ShowRemoveCharacterError()
		{
			// Raised from the presenter's deletion failure callback, with no format arguments.
			OnErrorThrown?.Invoke(deleteCharacterError, null);
		}

		#endregion // Public Methods

		#region Private Methods

		private void AddStoryCharacterElementsListeners()
		{
			for(int i = 0; i < storyCharacterElements.Length; ++i)
			{
				// Every element reports to the same three handlers, which identify the slot by
				// looking up the sending element.
				storyCharacterElements[i].OnAddCharacterSelected += OnSelectAddCharacter;
				storyCharacterElements[i].OnEditCharacterSelected += OnSelectEditCharacter;
				storyCharacterElements[i].OnRemoveCharacterSelected += OnSelectRemoveCharacter;
			}
		}

		private void RemoveStoryCharacterElementsListeners()
		{
			for(int i = 0; i < storyCharacterElements.Length; ++i)
			{
				storyCharacterElements[i].OnAddCharacterSelected -= OnSelectAddCharacter;
				storyCharacterElements[i].OnEditCharacterSelected -= OnSelectEditCharacter;
				storyCharacterElements[i].OnRemoveCharacterSelected -= OnSelectRemoveCharacter;
			}
		}

		private void OnContinue()
		{
			OnContinued?.Invoke();
		}

		private void OnSelectReturn()
		{
			OnReturnedSelected?.Invoke();
		}

		private void OnSelectAddCharacter(StoryCharacterElement selectedElement)
		{
			// IndexOf returns -1 for an element that is not in the array, and that value is passed
			// on unchanged.
			int characterIndex = Array.IndexOf(storyCharacterElements, selectedElement);
			OnAddCharacterSelected?.Invoke(characterIndex);
		}

		private void OnSelectEditCharacter(StoryCharacterElement selectedElement)
		{
			int characterIndex = Array.IndexOf(storyCharacterElements, selectedElement);
			OnEditCharacterSelected?.Invoke(characterIndex);
		}

		private void OnSelectRemoveCharacter(StoryCharacterElement removedElement)
		{
			int characterIndex = Array.IndexOf(storyCharacterElements, removedElement);
			OnRemoveCharacterSelected?.Invoke(characterIndex);
		}

		#endregion // Private Methods
	}
}
