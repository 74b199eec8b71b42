/*
 * A serializable story with fixed slot counts: 4 character slots, 3 stages, and 3 local
 * achievements per stage. Besides menu display, its main work is ReleasePreviewedAssets. That
 * method gathers every item and content reference held by the added characters, stage scenarios,
 * elements and music, and hands them to AddressableAssetsManager. The manager queues only
 * references it lists as active, and it releases each asset once no active entry for it remains.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using PrivaNia.Common;
using PrivaNia.Communication.Model;

namespace  PrivaNia
{
    [Serializable]
	public class StoryData : IMenuItemData
	{
        /// <summary>
        /// These constants size every per-stage and per-slot array below, and StagesInfoData also
        /// sizes its titles array with StagesCount.
        /// </summary>
        public const int CharacterSlotsCount = 4;
        public const int StagesCount = 3;
        public const int LocalAchievementsPerStage = 3;

        public string name;
        public Sprite thumbnailSprite;
        public int id;
        public int activityId = -1;
        public bool completed;
        public int lastCompletedStageIndex = -1;

        public int[] stageIds = new int[StagesCount];
        public int[] stageImageIds = new int[StagesCount];

        public int[] storyCharactersIds = new int[CharacterSlotsCount];
        public List<StoryCharacter> storyCharacters;

        /// <summary>
        /// Only the outer array is allocated here; each stage's inner array starts null.
        /// </summary>
        public int[][] phaseCharactersIdsPerStage = new int[StagesCount][];
        public CharacterData[] addedCharacters = new CharacterData[CharacterSlotsCount];

        public StageScenario[] stagesScenarios = new StageScenario[StagesCount];
        /// <summary>
        /// Only the outer array is allocated; each stage's list starts null and is skipped when
        /// gathering references.
        /// </summary>
        public List<StageElement>[] elementsPerStage = new List<StageElement>[StagesCount];
        public StageMusic[] stagesMusic = new StageMusic[StagesCount];

        public Sprite[] stageScreenshots = new Sprite[StagesCount];
        public Vector3?[] cameraPositions = new Vector3?[StagesCount];
        public string[] textsPerStage = new string[StagesCount];
        /// <summary>
        /// Holds 3 × 3 = 9 flags in one flat array.
        /// </summary>
        public bool[] localAchievementsUnlocked = new bool[StagesCount * LocalAchievementsPerStage];

        /// <summary>
        /// Null slots are skipped. A character whose body type is not Abstract contributes the item
        /// and content references of its head, face, body and expression parts. An Abstract
        /// character contributes its object item reference and object reference. Null parts and
        /// null references are skipped.
        /// </summary>
        private List<AssetReference> GetCharacterReferencesToRemove()
		{
            List<AssetReference> characterReferencesToRemove = new List<AssetReference>();

            for (int i = 0; i < addedCharacters.Length; ++i)
			{
                if(addedCharacters[i] != null)
				{
                    if (addedCharacters[i].bodyType != BodyType.Abstract)
                	{
                        if(addedCharacters[i].head != null)
						{
                            if(addedCharacters[i].head.ItemReference != null)
							{
                                characterReferencesToRemove.Add(addedCharacters[i].head.ItemReference);
							}

                            if(addedCharacters[i].head.ContentReference != null)
							{
                                characterReferencesToRemove.Add(addedCharacters[i].head.ContentReference);
							}
						}

                        if (addedCharacters[i].face != null)
						{
                            if(addedCharacters[i].face.ItemReference != null)
							{
                                characterReferencesToRemove.Add(addedCharacters[i].face.ItemReference);
							}

                            if(addedCharacters[i].face.ContentReference != null)
							{
                                characterReferencesToRemove.Add(addedCharacters[i].face.ContentReference);
							}
						}

                        if (addedCharacters[i].body != null)
						{
                            if(addedCharacters[i].body.ItemReference != null)
							{
                                characterReferencesToRemove.Add(addedCharacters[i].body.ItemReference);
							}

                            if(addedCharacters[i].body.ContentReference != null)
							{
                                characterReferencesToRemove.Add(addedCharacters[i].body.ContentReference);
							}
						}

						if (addedCharacters[i].expression != null)
						{
							if (addedCharacters[i].expression.ItemReference != null)
							{
								characterReferencesToRemove.Add(addedCharacters[i].expression.ItemReference);
							}

							if (addedCharacters[i].expression.ContentReference != null)
							{
								characterReferencesToRemove.Add(addedCharacters[i].expression.ContentReference);
							}
						}
					}
                	else
					{
                        if (addedCharacters[i].objectItemReference != null)
						{
                            characterReferencesToRemove.Add(addedCharacters[i].objectItemReference);
						}
                        
                        if (addedCharacters[i].objectReference != null)
						{
                            characterReferencesToRemove.Add(addedCharacters[i].objectReference);
						}
					}
				}
			}
            
            return characterReferencesToRemove;
		}

        /// <summary>
        /// Each non-null stage scenario adds its item reference and then its content reference.
        /// </summary>
        private List<AssetReference> GetScenarioReferencesToRemove()
		{
			List<AssetReference> scenarioReferencesToRemove = new List<AssetReference>();

			for (int stageIndex = 0; stageIndex < stagesScenarios.Length; ++stageIndex)
			{
                if(stagesScenarios[stageIndex] != null)
				{
					if (stagesScenarios[stageIndex].ItemReference != null)
					{
                        scenarioReferencesToRemove.Add(stagesScenarios[stageIndex].ItemReference);
					}

					if (stagesScenarios[stageIndex].ContentReference != null)
					{
						scenarioReferencesToRemove.Add(stagesScenarios[stageIndex].ContentReference);
					}
				}
			}

            return scenarioReferencesToRemove;
		}

        /// <summary>
        /// Walks every non-null stage list, adding the item reference and then the content
        /// reference of each element.
        /// </summary>
        private List<AssetReference> GetElementReferencesToRemove()
		{
            List<AssetReference> elementReferencesToRemove = new List<AssetReference>();

			for (int stageIndex = 0; stageIndex < elementsPerStage.Length; ++stageIndex)
			{
                if(elementsPerStage[stageIndex] != null)
				{
					for (int elementIndex = 0; elementIndex < elementsPerStage[stageIndex].Count; ++elementIndex)
					{
						if (elementsPerStage[stageIndex][elementIndex].ItemReference != null)
						{
							elementReferencesToRemove.Add(elementsPerStage[stageIndex][elementIndex].ItemReference);
						}

						if (elementsPerStage[stageIndex][elementIndex].ContentReference != null)
						{
							elementReferencesToRemove.Add(elementsPerStage[stageIndex][elementIndex].ContentReference);
						}
					}
				}
			}


            return elementReferencesToRemove;
		}

        /// <summary>
        /// Each non-null stage music entry adds its item reference and then its content reference.
        /// </summary>
        private List<AssetReference> GetMusicReferencesToRemove()
		{
            List<AssetReference> musicReferencesToRemove = new List<AssetReference>();

			for (int stageIndex = 0; stageIndex < stagesMusic.Length; ++stageIndex)
			{
                if(stagesMusic[stageIndex] != null)
				{
					if (stagesMusic[stageIndex].ItemReference != null)
					{
						musicReferencesToRemove.Add(stagesMusic[stageIndex].ItemReference);
					}

					if (stagesMusic[stageIndex].ContentReference != null)
					{
						musicReferencesToRemove.Add(stagesMusic[stageIndex].ContentReference);
					}
				}
			}

            return musicReferencesToRemove;
		}

        /// <summary>
        /// For menu display: the story shows its thumbnail and name, and IsNew always returns
        /// false.
        /// </summary>
        public Sprite GetItemSprite()
        {
            return this.thumbnailSprite;
        }

        public string GetItemText()
        {
            return name;
        }

        public bool IsNew()
        {
            return false;
        }

        /// <summary>
        /// A reference gathered twice, such as one scenario used on two stages, is queued twice.
        /// The manager removes one active entry per queued copy and releases the asset only once no
        /// active entry remains.
        /// </summary>
        public void ReleasePreviewedAssets()
		{
            List<AssetReference> referencesToRemove = new List<AssetReference>();

            referencesToRemove.AddRange(GetCharacterReferencesToRemove());
			referencesToRemove.AddRange(GetScenarioReferencesToRemove());
			referencesToRemove.AddRange(GetElementReferencesToRemove());
			referencesToRemove.AddRange(GetMusicReferencesToRemove());

            AddressableAssetsManager addressablesManagerInstance = AddressableAssetsManager.Instance;
            // References that the manager does not list as active are dropped here and stay
            // loaded.
            addressablesManagerInstance.AddReferencesToRemove(referencesToRemove);
            // Releases everything queued in the manager, including entries queued earlier by other
            // callers.
            addressablesManagerInstance.ReleaseRemovedAssets();
		}
	}
}
