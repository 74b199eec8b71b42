/*
 * Holds the characters of a story under construction: fixed character slots, the character ids
 * used in each stage, and flags and positions for the editing screens. GetFirstEmptySlotIndex
 * finds a free slot. ReleaseAssetReferences queues the addressable references of every character
 * that has been added and then releases them in one call. A character whose body type is Abstract
 * gives up its object references, while every other body type gives up the item and content
 * references of its head, face, body and expression parts.
 */
using System;
using PrivaNia.Common;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace PrivaNia.Presentation
{
    [CreateAssetMenu(fileName = "Story Characters Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Story Characters Data", order = 3)]
    public class StoryCharactersData : ScriptableObject
    {
        public StoryCharacters data;
    }

    public class StoryCharacters
    {
        /// <summary>
        /// The slot arrays share one length, so a slot index picks a character id and a character
        /// data entry at once.
        /// </summary>
        public int[] storyCharactersIds = new int[StoryData.CharacterSlotsCount];
        public CharacterData[] addedCharacters = new CharacterData[StoryData.CharacterSlotsCount];
        /// <summary>
        /// Only the outer array is created; each stage's inner array stays null until assigned.
        /// </summary>
        public int[][] phaseCharactersIdsPerStage = new int[StoryData.StagesCount][];
        public CharacterData[] partiallyDefinedCharacters;

        /// <summary>
        /// Starts at -1 until code chooses a slot.
        /// </summary>
        public int nextSlotToAddIndex = -1;
        public float nextCharacterPositionX;
        /// <summary>
        /// Starts at -1 until a sheet is recorded.
        /// </summary>
        public int lastSheetInViewIndex = -1;
        public bool isEditingSingleSheet;
        public bool isAddingThroughChanges;
        public bool shouldPreserveSheetsOnReturn;
        
        /// <summary>
        /// Returns -1 when every slot is filled; example: with slot 0 filled and slot 1 null, the
        /// result is 1.
        /// </summary>
        public int GetFirstEmptySlotIndex() => Array.FindIndex(addedCharacters, character => character == null);

        /// <summary>
        /// Each reference is queued with AddReferenceToRemove, and nothing is released until the
        /// single ReleaseRemovedAssets call after the loop.
        /// </summary>
        public void ReleaseAssetReferences()
        {
            var addressableAssetsManager = Singleton<AddressableAssetsManager>.Instance;

            for(int i = 0; i < addedCharacters.Length; i++)
            {
                // Empty slots hold null and are skipped.
                if(addedCharacters[i] != null)
                {
                    // Abstract characters use a separate pair of object references in place of the
                    // four body parts, so the two branches do not overlap.
                    if(addedCharacters[i].bodyType != BodyType.Abstract)
                    {
                        // Each part may be missing, and each of its two references may be null on
                        // its own, so all are checked separately.
                        if(addedCharacters[i].head != null)
                        {
                            if(addedCharacters[i].head.ItemReference != null)
                                addressableAssetsManager.AddReferenceToRemove(addedCharacters[i].head.ItemReference);
                            
                            if(addedCharacters[i].head.ContentReference != null)
                                addressableAssetsManager.AddReferenceToRemove(addedCharacters[i].head.ContentReference);
                        }

                        if(addedCharacters[i].face != null)
                        {
                            if(addedCharacters[i].face.ItemReference != null)
                                addressableAssetsManager.AddReferenceToRemove(addedCharacters[i].face.ItemReference);
                            
                            if(addedCharacters[i].face.ContentReference != null)
                                addressableAssetsManager.AddReferenceToRemove(addedCharacters[i].face.ContentReference);
                        }

                        if(addedCharacters[i].body != null)
                        {
                            if(addedCharacters[i].body.ItemReference != null)
                                addressableAssetsManager.AddReferenceToRemove(addedCharacters[i].body.ItemReference);
                            
                            if(addedCharacters[i].body.ContentReference != null)
                                addressableAssetsManager.AddReferenceToRemove(addedCharacters[i].body.ContentReference);
                        }

                        if(addedCharacters[i].expression != null)
                        {
                            if(addedCharacters[i].expression.ItemReference != null)
                                addressableAssetsManager.AddReferenceToRemove(addedCharacters[i].expression.ItemReference);
                            
                            if(addedCharacters[i].expression.ContentReference != null)
                                addressableAssetsManager.AddReferenceToRemove(addedCharacters[i].expression.ContentReference);
                        }
                    }

                    else
                    {
                        // Only objectItemReference and objectReference are queued for an Abstract
                        // character; its head, face, body and expression are not read.
                        if(addedCharacters[i].objectItemReference != null)
                            addressableAssetsManager.AddReferenceToRemove(addedCharacters[i].objectItemReference);

                        if(addedCharacters[i].objectReference != null)
                            addressableAssetsManager.AddReferenceToRemove(addedCharacters[i].objectReference);
                    }
                }
            }

            addressableAssetsManager.ReleaseRemovedAssets();
        }
    }
}
