/*
 * Manages the story's character slots. It copies the incoming added-character array, shows that
 * copy in the view, and enables Continue only while at least one slot holds a character. Removing
 * a character asks for confirmation and deletes it through the platform story saver. On success it
 * queues the character's asset references for release and empties the slot. Continue, add and edit
 * each release the queued assets and publish a new StoryCharacters as Output before finalizing the
 * view. A confirmed return instead releases the incoming characters' asset references and
 * publishes an empty StoryCharacters.
 */
using System;
using UnityEngine;

using PrivaNia.DataHandling;

namespace PrivaNia.Presentation
{
	public class AddCharacterPresenter : Presenter<AddCharacterView>
	{
		#region Output Data Properties

		public StoryCharacters Output { get; private set; }

		#endregion // Output Data Properties

		#region Data Fields

		private readonly IStorySaver storySaver;
		private readonly StoryEdition storyEdition;
		private readonly StoryCharacters storyCharacters;

		#endregion // Data Fields

		/// <summary>
		/// Slot-indexed copy of the incoming characters. A removed character becomes null instead
		/// of shrinking the array, and the field stays null when the input array was null.
		/// </summary>
		private CharacterData[] addedCharacters;

		/// <summary>
		/// Collects the asset references of deleted characters. They are released only when the
		/// presenter leaves through continue, add or edit.
		/// </summary>
		private RemovedAssetsReleaser removedAssetsReleaser;

		#region Constructor

		public AddCharacterPresenter(AddCharacterView view, StoryEdition storyEdition, StoryCharacters storyCharacters)
			: base(view)
		{
			this.storySaver = DataSavingUtility.CreateStorySaverForPlatform();
			this.storyEdition = storyEdition;
			this.storyCharacters = storyCharacters;
			removedAssetsReleaser = new RemovedAssetsReleaser();

			// Array.Copy copies the array's element references, so nulling a slot here leaves the
			// input array unchanged while the CharacterData objects themselves stay shared.
			CharacterData[] storyCharactersReference = storyCharacters.addedCharacters;
			if(storyCharactersReference != null)
			{
				this.addedCharacters = new CharacterData[storyCharactersReference.Length];
				Array.Copy(storyCharactersReference, this.addedCharacters, this.addedCharacters.Length);
			}

			SetContinueOptionAvailability();
			view.LoadAddedCharacters(this.addedCharacters);
			SetInitialScreen();
		}

		#endregion // Constructor

		#region Presenter Implementation

		protected override void AddViewListeners()
		{
			view.OnContinued += OnContinue;
			view.OnReturnedSelected += OnSelectReturn;
			view.OnAddCharacterSelected += OnSelectAddCharacter;
			view.OnEditCharacterSelected += OnSelectEditCharacter;
			view.OnRemoveCharacterSelected += OnSelectRemoveCharacter;
		}

		protected override void RemoveViewListeners()
		{
			view.OnContinued -= OnContinue;
			view.OnReturnedSelected -= OnSelectReturn;
			view.OnAddCharacterSelected -= OnSelectAddCharacter;
			view.OnEditCharacterSelected -= OnSelectEditCharacter;
			view.OnRemoveCharacterSelected -= OnSelectRemoveCharacter;
		}

		protected override void SetInitialScreen()
		{
			view.ShowScreen(AddCharacterScreen.AddCharacter);
		}

		private void SetContinueOptionAvailability()
		{
			bool haveCharactersBeenCreated = false;

			if(addedCharacters != null)
			{
				// Continue is allowed when any slot is non-null. For example, [null, c, null]
				// gives index 1, so the button becomes interactable.
				haveCharactersBeenCreated = (Array.FindIndex(addedCharacters, character => character != null) != -1);
			}

			view.SetContinueButtonInteractable(haveCharactersBeenCreated);
		}

		#endregion // Presenter Implementation

		#region Private Methods

		private void OnContinue()
		{
			removedAssetsReleaser.ReleaseRemovedAssets();
			// A nextSlotToAddIndex of -1 marks that no slot was chosen, whereas add and edit pass
			// the selected index.
			Output = new StoryCharacters()
			{
				addedCharacters = addedCharacters,
				storyCharactersIds = storyCharacters.storyCharactersIds,
				phaseCharactersIdsPerStage = storyCharacters.phaseCharactersIdsPerStage,
				nextSlotToAddIndex = -1
			};
			view.Finalize(AddCharacterEndMessage.Continued);
		}

		private void OnSelectReturn()
		{
			view.ShowReturnConfirmation(OnConfirmReturn);
		}

		private void OnConfirmReturn()
		{
			// The incoming characters' references are released here, not the queued ones. Output
			// becomes an empty StoryCharacters rather than null, so the view still writes it back.
			storyCharacters.ReleaseAssetReferences();
			Output = new StoryCharacters();
			view.Finalize(AddCharacterEndMessage.Returned);
		}

		private void OnSelectAddCharacter(int characterIndex)
		{
			removedAssetsReleaser.ReleaseRemovedAssets();
			Output = new StoryCharacters()
			{
				addedCharacters = this.addedCharacters,
				nextSlotToAddIndex = characterIndex,
				storyCharactersIds = storyCharacters.storyCharactersIds,
				phaseCharactersIdsPerStage = storyCharacters.phaseCharactersIdsPerStage
			};
			view.Finalize(AddCharacterEndMessage.SelectedCharacterSlot);
		}

		/// <summary>
		/// Edit builds the same output and end message as add, so the next step can tell the two
		/// apart only by whether the chosen slot already holds a character.
		/// </summary>
		private void OnSelectEditCharacter(int characterIndex)
		{
			removedAssetsReleaser.ReleaseRemovedAssets();
			Output = new StoryCharacters()
			{
				addedCharacters = this.addedCharacters,
				nextSlotToAddIndex = characterIndex,
				storyCharactersIds = storyCharacters.storyCharactersIds,
				phaseCharactersIdsPerStage = storyCharacters.phaseCharactersIdsPerStage
			};
			view.Finalize(AddCharacterEndMessage.SelectedCharacterSlot);
		}

		private void OnSelectRemoveCharacter(int characterIndex)
		{
			// The index is captured in the lambda so that accepting the confirmation removes the
			// slot chosen at click time.
			view.ShowRemoveCharacterConfirmation(() => OnRemoveCharacter(characterIndex));
		}

		private void OnRemoveCharacter(int characterIndex)
		{
			// Out-of-range indexes, such as -1 from an unknown element, do nothing. The slot index
			// also selects the matching entry in storyCharactersIds.
			if(characterIndex >= 0 && characterIndex < addedCharacters.Length)
			{
				storySaver.DeleteStoryCharacter(
					storyCharacters.storyCharactersIds[characterIndex],
					storyEdition.storyId,
					() =>
					{
						// This runs only in the deletion's success callback. The assets are queued
						// before the slot is nulled, because nulling loses the references. On
						// failure the slot keeps its character and an error is shown instead.
						if(addedCharacters[characterIndex] != null)
						{
							if(addedCharacters[characterIndex].objectItemReference != null)
							{
								removedAssetsReleaser.AddAssetToRemove(addedCharacters[characterIndex].objectItemReference);
							}
							if(addedCharacters[characterIndex].objectReference != null)
							{
								removedAssetsReleaser.AddAssetToRemove(addedCharacters[characterIndex].objectReference);
							}
						}

						addedCharacters[characterIndex] = null;

						view.RemoveCharacterFromSlot(characterIndex);
						SetContinueOptionAvailability();
					},
					() =>
					{
						view.ShowRemoveCharacterError();
					}
				);
			}
		}

		#endregion // Private Methods
	}
}
