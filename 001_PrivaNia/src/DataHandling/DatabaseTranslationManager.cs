using UnityEngine;
using UnityEngine.Rendering;
using System.Linq;
using System.Collections.Generic;
using PrivaNia.Communication.Requests;
using PrivaNia.Communication.Model;
using System;
using PrivaNia.Common;

namespace PrivaNia.DataHandling
{
    /// <summary>
    /// Manages database id translation, data requests and content fetching
    /// from database responses.
    /// </summary>
    public class DatabaseTranslationManager : SingletonMonoBehaviour<DatabaseTranslationManager>
    {
        #region Inspector properties
        [Header("Database Proxies")]

        /// <summary>
        /// The body types proxy containing the id translation for character body types.
        /// </summary>
        [SerializeField]
        private DatabaseIdProxy bodyTypesDatabaseProxy = null;

        /// <summary>
        /// The heads proxy containing the id translation for character heads.
        /// </summary>
        [SerializeField]
        private DatabaseIdProxy headsDatabaseProxy = null;

        /// <summary>
        /// The faces proxy containing the id translation for character faces.
        /// </summary>
        [SerializeField]
        private DatabaseIdProxy facesDatabaseProxy = null;

        /// <summary>
        /// The bodies proxy containing the id translation for character bodies.
        /// </summary>
        [SerializeField]
        private DatabaseIdProxy bodiesDatabaseProxy = null;

        /// <summary>
        /// The expresssions proxy containing the id translation for character expressions.
        /// </summary>
        [SerializeField]
        private DatabaseIdProxy expressionsDatabaseProxy = null;

        /// <summary>
        /// The scenarios proxy containing the id translation for scenarios.
        /// </summary>
        [SerializeField]
        private DatabaseIdProxy scenariosDatabaseProxy = null;

        /// <summary>
        /// The elements proxy containing the id translation for elements.
        /// </summary>
        [SerializeField]
        private DatabaseIdProxy elementsDatabaseProxy = null;

        /// <summary>
        /// The music proxy containing the id translation for music.
        /// </summary>
        [SerializeField]
        private DatabaseIdProxy musicDatabaseProxy = null;

        /// <summary>
        /// The local achievements proxy containing the id translation for local achievements.
        /// </summary>
        [SerializeField]
        private DatabaseIdProxy localAchievementsDatabaseProxy = null;

        /// <summary>
        /// The humanoid faces dictionary.
        /// </summary>
        [Header("Content Items")]
        [SerializeField]
        private HumanoidFacesDictionary humanoidFacesDictionary = null;

        /// <summary>
        /// The humanoid heads dictionary.
        /// </summary>
        [SerializeField]
        private HumanoidHeadsDictionary humanoidHeadsDictionary = null;

        /// <summary>
        /// The humanoid bodies dictionary.
        /// </summary>
        [SerializeField]
        private HumanoidBodiesDictionary humanoidBodiesDictionary = null;

        /// <summary>
        /// The expressions list data container.
        /// </summary>
        [SerializeField]
        private CharacterExpressionItemDataList expressionsList = null;

        /// <summary>
        /// The scenario items list data container.
        /// </summary>
        [SerializeField]
        private ScenarioItemsDataList scenarioItemsList = null;

        /// <summary>
        /// The element items list data container.
        /// </summary>
        [SerializeField]
        private ElementItemsDataList elementItemsList = null;

        /// <summary>
        /// The music contents items list data container.
        /// </summary>
        [SerializeField]
        private MusicItemsDataList musicItemsList = null;
        #endregion

        #region Instance fields
        /// <summary>
        /// The head fetchers dictionary, with one entry per body type.
        /// </summary>
        private Dictionary<BodyType, AddressableContentFetcher<CharacterHeadItemData, CharacterHeadContentData>> headFetchers;

        /// <summary>
        /// The face fetchers dictionary, with one entry per body type.
        /// </summary>
        private Dictionary<BodyType, AddressableContentFetcher<CharacterFaceItemData, CharacterFaceContentData>> faceFetchers;

        /// <summary>
        /// The body fetchers dictionary, with one entry per body type.
        /// </summary>
        private Dictionary<BodyType, AddressableContentFetcher<CharacterBodyItemData, CharacterBodyContentData>> bodyFetchers;

        /// <summary>
        /// The expression addressable assets fetcher.
        /// </summary>
        private AddressableContentFetcher<CharacterExpressionItemData, CharacterExpressionContentData> expressionFetcher;

        /// <summary>
        /// The scenario addressable assets fetcher.
        /// </summary>
        private AddressableContentFetcher<ScenarioItemData, ScenarioContentData> scenarioFetcher;

        /// <summary>
        /// The element addressable assets fetcher.
        /// </summary>
        private AddressableContentFetcher<ElementItemData, ElementContentData> elementFetcher;

        /// <summary>
        /// The music addressable assets fetcher.
        /// </summary>
        private AddressableContentFetcher<MusicItemData, MusicContentData> musicFetcher;
        #endregion

        #region Unity methods
        private void Start()
        {
            // Fetchers are created in Start, so fetching or releasing before Start has run finds
            // them null.
            headFetchers = new Dictionary<BodyType, AddressableContentFetcher<CharacterHeadItemData, CharacterHeadContentData>>();
            faceFetchers = new Dictionary<BodyType, AddressableContentFetcher<CharacterFaceItemData, CharacterFaceContentData>>();
            bodyFetchers = new Dictionary<BodyType, AddressableContentFetcher<CharacterBodyItemData, CharacterBodyContentData>>();

            // Set up one fetcher per humanoid body type
            for (int i = 0; i < (int)BodyType.COUNT; i++)
            {
                BodyType bodyType = (BodyType)i;

                // Abstract characters are built from elements and have no head, face or body, so
                // no fetchers are made for that type. Every other body type needs an entry in each
                // of the three humanoid dictionaries.
                if (bodyType != BodyType.Abstract)
                {
                    headFetchers.Add(bodyType, new AddressableContentFetcher<CharacterHeadItemData, CharacterHeadContentData>(humanoidHeadsDictionary[bodyType], headsDatabaseProxy));
                    faceFetchers.Add(bodyType, new AddressableContentFetcher<CharacterFaceItemData, CharacterFaceContentData>(humanoidFacesDictionary[bodyType], facesDatabaseProxy));
                    bodyFetchers.Add(bodyType, new AddressableContentFetcher<CharacterBodyItemData, CharacterBodyContentData>(humanoidBodiesDictionary[bodyType], bodiesDatabaseProxy));
                }
            }

            expressionFetcher = new AddressableContentFetcher<CharacterExpressionItemData, CharacterExpressionContentData>(expressionsList, expressionsDatabaseProxy);
            scenarioFetcher = new AddressableContentFetcher<ScenarioItemData, ScenarioContentData>(scenarioItemsList, scenariosDatabaseProxy);
            elementFetcher = new AddressableContentFetcher<ElementItemData, ElementContentData>(elementItemsList, elementsDatabaseProxy);
            musicFetcher = new AddressableContentFetcher<MusicItemData, MusicContentData>(musicItemsList, musicDatabaseProxy);
        }

        private void OnDestroy()
        {
            // Assets that are still marked active are kept, and only unused fetched content is
            // released when this manager goes away.
            ReleaseUnusedFetchedAssets();
        }
        #endregion

        #region Instance methods

        /// <summary>
        /// Builds one asset entry per stage element, in the same order as the list. A missing
        /// position, rotation or scale is sent as the neutral value: position (0,0,0), rotation 0,
        /// scale 1.
        /// </summary>
        private PhaseAsset[] GetPhaseAssetsForStage(List<StageElement> stageElements)
        {
            PhaseAsset[] assets = new PhaseAsset[stageElements.Count];

            for (int i = 0; i < assets.Length; i++)
            {
                bool positionExists = stageElements[i].Position != null;
                bool rotationExists = stageElements[i].Rotation != null;
                bool scaleExists = stageElements[i].ScaleFactor != null;

                assets[i] = new PhaseAsset()
                {
                    asset_id = elementsDatabaseProxy.GetDatabaseIdFromAppId(stageElements[i].ObjectId),
                    rotation = rotationExists ? stageElements[i].Rotation.Value : 0,
                    scale = scaleExists ? stageElements[i].ScaleFactor.Value : 1,
                    horizontal_flip = stageElements[i].Flipped ? 1 : 0,
                    vertical_flip = 0,
                    position_x = positionExists ? stageElements[i].Position.Value.x : 0,
                    position_y = positionExists ? stageElements[i].Position.Value.y : 0,
                    position_z = positionExists ? stageElements[i].Position.Value.z : 0,
                };
            }

            return assets;
        }

        /// <summary>
        /// Builds the per-stage character entries. The characters, storyCharacterIds and
        /// phaseCharacterIds arrays are indexed by the same slot, so all three must have at least
        /// as many entries as characters. Each per-stage list on a character must also have an
        /// entry at stageIndex.
        /// </summary>
        private PhaseCharacter[] GetPhaseCharactersForStage(
            CharacterData[] characters,
            int[] storyCharacterIds,
            int[] phaseCharacterIds,
            int stageIndex)
        {
            List<PhaseCharacter> phaseCharactersList = new List<PhaseCharacter>();
            for (int i = 0; i < characters.Length; i++)
            {
                CharacterData characterData = characters[i];

                // Empty slots are skipped. The result can then be shorter than characters, and it
                // no longer matches slots by position, so story_character_id is what links each
                // entry back to its character.
                if (characterData == null)
                {
                    continue;
                }

                PhaseCharacter phaseCharacter = new PhaseCharacter();

                bool positionExists = characterData.Positions[stageIndex] != null;
                bool rotationExists = characterData.Rotations[stageIndex] != null;
                bool scaleExists = characterData.ScaleFactors[stageIndex] != null;
                bool leftHandPositionsExists = characterData.LeftHandTargetPositions[stageIndex] != null;
                bool leftHandRotationsExists = characterData.LeftHandTargetRotations[stageIndex] != null;
                bool rightHandPositionsExists = characterData.RightHandTargetPositions[stageIndex] != null;
                bool rightHandRotationsExists = characterData.RightHandTargetRotations[stageIndex] != null;
                bool leftFootPositionsExists = characterData.LeftFootTargetPositions[stageIndex] != null;
                bool leftFootRotationsExists = characterData.LeftFootTargetRotations[stageIndex] != null;
                bool rightFootPositionsExists = characterData.RightFootTargetPositions[stageIndex] != null;
                bool rightFootRotationsExists = characterData.RightFootTargetRotations[stageIndex] != null;

                // A zero phase character id is taken as "no existing id", and the id field is left
                // at its default. A non-zero id is sent so the entry refers to that existing
                // record.
                if (phaseCharacterIds[i] != 0)
                {
                    phaseCharacter.id = phaseCharacterIds[i];
                }

                phaseCharacter.story_character_id = storyCharacterIds[i];
                // As with stage elements, a missing rotation is sent as 0 and a missing scale as
                // 1.
                phaseCharacter.rotation = rotationExists ? characterData.Rotations[stageIndex].Value : 0;
                phaseCharacter.scale = scaleExists ? characterData.ScaleFactors[stageIndex].Value : 1;
                phaseCharacter.horizontal_flip = characterData.Flipped[stageIndex] ? 1 : 0;
                phaseCharacter.is_hidden = characterData.IsHidden[stageIndex] ? 1 : 0;
                phaseCharacter.position_x = positionExists ? characterData.Positions[stageIndex].Value.x : 0;
                phaseCharacter.position_y = positionExists ? characterData.Positions[stageIndex].Value.y : 0;

                // Abstract characters have no expression, so expression_id is only set for
                // humanoid body types.
                if (characterData.bodyType != BodyType.Abstract)
                {
                    phaseCharacter.expression_id = expressionsDatabaseProxy.GetDatabaseIdFromAppId((int)characterData.Expressions[stageIndex]);
                }

                // Hand and foot targets are only written when present. Absent ones keep the
                // request's default values, which come back as zero vectors when the stage is
                // loaded again.
                if (leftHandPositionsExists)
                {
                    phaseCharacter.left_hand_position_x = characterData.LeftHandTargetPositions[stageIndex].Value.x;
                    phaseCharacter.left_hand_position_y = characterData.LeftHandTargetPositions[stageIndex].Value.y;
                }

                if (rightHandPositionsExists)
                {
                    phaseCharacter.right_hand_position_x = characterData.RightHandTargetPositions[stageIndex].Value.x;
                    phaseCharacter.right_hand_position_y = characterData.RightHandTargetPositions[stageIndex].Value.y;
                }

                if (leftFootPositionsExists)
                {
                    phaseCharacter.left_foot_position_x = characterData.LeftFootTargetPositions[stageIndex].Value.x;
                    phaseCharacter.left_foot_position_y = characterData.LeftFootTargetPositions[stageIndex].Value.y;
                }

                if (rightFootPositionsExists)
                {
                    phaseCharacter.right_foot_position_x = characterData.RightFootTargetPositions[stageIndex].Value.x;
                    phaseCharacter.right_foot_position_y = characterData.RightFootTargetPositions[stageIndex].Value.y;
                }

                if (leftHandRotationsExists)
                {
                    phaseCharacter.left_hand_rotation = characterData.LeftHandTargetRotations[stageIndex].Value;
                }

                if (rightHandRotationsExists)
                {
                    phaseCharacter.right_hand_rotation = characterData.RightHandTargetRotations[stageIndex].Value;
                }

                if (leftFootRotationsExists)
                {
                    phaseCharacter.left_foot_rotation = characterData.LeftFootTargetRotations[stageIndex].Value;
                }

                if (rightFootRotationsExists)
                {
                    phaseCharacter.right_foot_rotation = characterData.RightFootTargetRotations[stageIndex].Value;
                }

                phaseCharactersList.Add(phaseCharacter);
            }

            return phaseCharactersList.ToArray();
        }

        /// <summary>
        /// Only the first image of a phase is used as its thumbnail. With no images, the callback
        /// gets a null sprite and an image id of -1, and it runs straight away instead of after a
        /// download.
        /// </summary>
        private void GetStageThumbnail(Phase phase, Action<Sprite, int> callback)
        {
            // If there's a stage thumbnail, we can fetch that. Otherwise, no
            // thumbnail is returned.
            if (phase.images != null && phase.images.Length > 0)
            {
                ImageDownloadUtility.GetSprite(phase.images[0].file_url, (sprite) => { callback?.Invoke(sprite, phase.images[0].id); });
            }
            else
            {
                callback?.Invoke(null, -1);
            }
        }

        private StageElement GetStageElement(AddressableContent<ElementContentData, ElementItemData> asset, PhaseAsset phaseAsset)
        {
            return new StageElement
            {
                contentObject = asset,
                Position = new Vector3(phaseAsset.position_x, phaseAsset.position_y, phaseAsset.position_z),
                Rotation = phaseAsset.rotation,
                ScaleFactor = phaseAsset.scale,
                Flipped = phaseAsset.horizontal_flip == 1
            };
        }

        /// <summary>
        /// Rebuilds a character from a server record. It runs up to three loads in parallel: the
        /// parts or object, the icon and the full-body image. onLoaded receives the database id of
        /// the story character.
        /// </summary>
        private void GetCharacterData(
            StoryCharacter storyCharacter,
            Action<CharacterData, int> onLoaded,
            Action onError)
        {
            CharacterData newCharacterData = new CharacterData();
            int databaseId = storyCharacter.id;

            newCharacterData.sheetData = new CharacterSheetData()
            {
                name = storyCharacter.name,
                age = storyCharacter.age,
                likesDescription = storyCharacter.likes,
                dislikesDescription = storyCharacter.dislikes,
                otherFeaturesDescription = storyCharacter.other
            };

            // Each completion handler checks the flags of the others. This way onLoaded is raised
            // by whichever load finishes last, whatever order they finish in.
            bool thumbnailFetched = false;
            bool fullBodyFetched = false;
            bool bodyPartsFetched = false;
            bool objectFetched = false;

            // The slot index is later used as an index into slot-sized arrays, so it must fit
            // within them.
            newCharacterData.slotIndex = Convert.ToInt32(storyCharacter.slot_index);
            // The body type decides which loader runs. Abstract characters load a single element,
            // and all other types load head, face, body and expression.
            newCharacterData.bodyType = (BodyType)bodyTypesDatabaseProxy.GetAppIdFromDatabaseId(storyCharacter.character_contexture_id);

            if (newCharacterData.bodyType != BodyType.Abstract)
            {
                LoadHumanoidParts(
                    storyCharacter,
                    newCharacterData,
                    () =>
                    {
                        bodyPartsFetched = true;
                        if (thumbnailFetched && fullBodyFetched)
                        {
                            onLoaded?.Invoke(newCharacterData, databaseId);
                        }
                    },
                    () => { onError?.Invoke(); });
            }
            else
            {
                LoadAbstractCharacter(
                    storyCharacter,
                    newCharacterData,
                    () =>
                    {
                        objectFetched = true;
                        if (thumbnailFetched && fullBodyFetched)
                        {
                            onLoaded?.Invoke(newCharacterData, databaseId);
                        }
                    },
                    () => { onError?.Invoke(); });
            }

            ImageDownloadUtility.GetSprite(storyCharacter.icon_url, (sprite) =>
            {
                thumbnailFetched = true;
                newCharacterData.thumbnailSprite = sprite;
                if (fullBodyFetched && (bodyPartsFetched || objectFetched))
                {
                    onLoaded?.Invoke(newCharacterData, databaseId);
                }
            });

            ImageDownloadUtility.GetSprite(storyCharacter.thumb_url, (sprite) =>
            {
                fullBodyFetched = true;
                newCharacterData.fullBodySprite = sprite;

                if (thumbnailFetched && (bodyPartsFetched || objectFetched))
                {
                    onLoaded?.Invoke(newCharacterData, databaseId);
                }
            });
        }

        /// <summary>
        /// Loads the four humanoid parts through the fetchers for the character's body type.
        /// onLoaded is raised by the last part to arrive, and any part that fails raises onError.
        /// </summary>
        private void LoadHumanoidParts(
            StoryCharacter storyCharacter,
            CharacterData characterData,
            Action onLoaded,
            Action onError)
        {
            bool headFetched = false;
            bool faceFetched = false;
            bool bodyFetched = false;
            bool expressionFetched = false;

            // The parse results are not checked, so a color string that cannot be read does not
            // stop loading.
            ColorUtility.TryParseHtmlString(storyCharacter.skin_color, out characterData.skinColor);
            ColorUtility.TryParseHtmlString(storyCharacter.hair_color, out characterData.hairColor);

            // There are no fetchers for the Abstract body type, so this method must only be called
            // for humanoid characters.
            headFetchers[characterData.bodyType].FetchContent(
                storyCharacter.character_head.id,
                (head) =>
                {
                    characterData.head = head;
                    headFetched = true;

                    // Add each of these references as active in the system, in
                    // this way, we mark these as in use, they won't be released
                    // freeing important space and keeping in memory this content.
                    AddressableAssetsManager.Instance.AddActiveReference(head.ItemReference);
                    AddressableAssetsManager.Instance.AddActiveReference(head.ContentReference);

                    // Flag that this part of the character is ready
                    if (faceFetched && bodyFetched && expressionFetched)
                    {
                        onLoaded?.Invoke();
                    }
                },
                () => { onError?.Invoke(); });

            faceFetchers[characterData.bodyType].FetchContent(
                storyCharacter.character_face.id,
                (face) =>
                {
                    characterData.face = face;
                    faceFetched = true;

                    // Add each of these references as active in the system, in
                    // this way, we mark these as in use, they won't be released
                    // freeing important space and keeping in memory this content.
                    AddressableAssetsManager.Instance.AddActiveReference(face.ItemReference);
                    AddressableAssetsManager.Instance.AddActiveReference(face.ContentReference);

                    // Flag that this part of the character is ready
                    if (headFetched && bodyFetched && expressionFetched)
                    {
                        onLoaded?.Invoke();
                    }
                },
                () => { onError?.Invoke(); });

            bodyFetchers[characterData.bodyType].FetchContent(
                storyCharacter.character_body.id,
                (body) =>
                {
                    characterData.body = body;
                    bodyFetched = true;

                    // Add each of these references as active in the system, in
                    // this way, we mark these as in use, they won't be released
                    // freeing important space and keeping in memory this content.
                    AddressableAssetsManager.Instance.AddActiveReference(body.ItemReference);
                    AddressableAssetsManager.Instance.AddActiveReference(body.ContentReference);

                    // Flag that this part of the character is ready
                    if (headFetched && faceFetched && expressionFetched)
                    {
                        onLoaded?.Invoke();
                    }
                },
                () => { onError?.Invoke(); });

            expressionFetcher.FetchContent(
                storyCharacter.character_expression.id,
                (expression) =>
                {
                    characterData.expression = expression;
                    expressionFetched = true;

                    // Add each of these references as active in the system, in
                    // this way, we mark these as in use, they won't be released
                    // freeing important space and keeping in memory this content.
                    AddressableAssetsManager.Instance.AddActiveReference(expression.ItemReference);
                    AddressableAssetsManager.Instance.AddActiveReference(expression.ContentReference);

                    // Flag that this part of the character is ready
                    if (headFetched && faceFetched && bodyFetched)
                    {
                        onLoaded?.Invoke();
                    }
                },
                () => { onError?.Invoke(); });
        }

        /// <summary>
        /// Abstract characters are a single element. Its app item id is stored in objectId, and
        /// other code uses objectId to tell abstract characters apart.
        /// </summary>
        private void LoadAbstractCharacter(
            StoryCharacter storyCharacter,
            CharacterData characterData,
            Action onLoaded,
            Action onError)
        {
            elementFetcher.FetchContent(
                storyCharacter.asset.id,
                (element) =>
                {
                    characterData.objectItemReference = element.ItemReference;
                    characterData.objectReference = element.ContentReference;
                    characterData.objectId = element.item.id;

                    // Add each of these references as active in the system, in
                    // this way, we mark these as in use, they won't be released
                    // freeing important space and keeping in memory this content.
                    AddressableAssetsManager.Instance.AddActiveReference(element.ItemReference);
                    AddressableAssetsManager.Instance.AddActiveReference(element.ContentReference);

                    // Flag that this part of the character is ready
                    onLoaded?.Invoke();
                },
                () => { onError?.Invoke(); });
        }

        /// <summary>
        /// Copies one phase character's saved layout into the character's per-stage lists at
        /// stageIndex. Positions are 2D on the server, so z is always set to 0 here.
        /// </summary>
        private void LoadCharacterTransformationsForStage(
            CharacterData characterData,
            PhaseCharacter phaseCharacter,
            int stageIndex)
        {
            if (characterData.bodyType != BodyType.Abstract)
            {
                // For humanoid characters, characterData.expression must already be loaded,
                // because the fallback below reads its content.
                int expressionAppId = expressionsDatabaseProxy.GetAppIdFromDatabaseId(phaseCharacter.expression_id);

                // If the character expression id is -1 (this will happen when we have only saved
                // recently a character, but we haven't register a full story stage), we set the
                // loaded content (which is a default one)
                characterData.Expressions[stageIndex] = expressionAppId != -1 ? (CharacterExpression)expressionAppId : characterData.expression.content.expression;
            }

            // Unlike saving, every field is written here, including hand and foot targets. Targets
            // that were never saved become zero vectors instead of staying empty.
            characterData.Positions[stageIndex] = new Vector3(phaseCharacter.position_x, phaseCharacter.position_y, 0);
            characterData.Rotations[stageIndex] = phaseCharacter.rotation;
            characterData.ScaleFactors[stageIndex] = phaseCharacter.scale;
            characterData.Flipped[stageIndex] = phaseCharacter.horizontal_flip == 1;
            characterData.IsHidden[stageIndex] = phaseCharacter.is_hidden == 1;

            characterData.LeftHandTargetPositions[stageIndex] = new Vector3(phaseCharacter.left_hand_position_x, phaseCharacter.left_hand_position_y, 0);
            characterData.RightHandTargetPositions[stageIndex] = new Vector3(phaseCharacter.right_hand_position_x, phaseCharacter.right_hand_position_y, 0);
            characterData.LeftFootTargetPositions[stageIndex] = new Vector3(phaseCharacter.left_foot_position_x, phaseCharacter.left_foot_position_y, 0);
            characterData.RightFootTargetPositions[stageIndex] = new Vector3(phaseCharacter.right_foot_position_x, phaseCharacter.right_foot_position_y, 0);

            characterData.LeftHandTargetRotations[stageIndex] = phaseCharacter.left_hand_rotation;
            characterData.RightHandTargetRotations[stageIndex] = phaseCharacter.right_hand_rotation;
            characterData.LeftFootTargetRotations[stageIndex] = phaseCharacter.left_foot_rotation;
            characterData.RightFootTargetRotations[stageIndex] = phaseCharacter.right_foot_rotation;
        }

        /// <summary>
        /// Gets the story character request.
        /// </summary>
        /// <returns>The story character request.</returns>
        /// <param name="characterData">Character data.</param>
        /// <param name="storyId">Story identifier.</param>
        public StoryCharacterRequest GetStoryCharacterRequest(CharacterData characterData, int storyId)
        {
            StoryCharacterRequest storyCharacterRequest = new StoryCharacterRequest();

            byte[] iconImage = characterData.GetEncodedThumbnailImage(storyId, out string iconFileName);
            byte[] fullImage = characterData.GetEncodedFullBodyImage(storyId, out string thumbFileName);

            // Any objectId other than -1 marks the character as abstract. In that case only the
            // element id is sent, and skin, hair and part ids are left out.
            bool isAbstractCharacter = characterData.objectId != -1;
            storyCharacterRequest.story_id = storyId;
            storyCharacterRequest.name = !string.IsNullOrEmpty(characterData.sheetData.name) ? characterData.sheetData.name : null;
            storyCharacterRequest.age = !string.IsNullOrEmpty(characterData.sheetData.age) ? characterData.sheetData.age : null;
            storyCharacterRequest.likes = !string.IsNullOrEmpty(characterData.sheetData.likesDescription) ? characterData.sheetData.likesDescription : null;
            storyCharacterRequest.dislikes = !string.IsNullOrEmpty(characterData.sheetData.dislikesDescription) ? characterData.sheetData.dislikesDescription : null;
            storyCharacterRequest.other = !string.IsNullOrEmpty(characterData.sheetData.otherFeaturesDescription) ? characterData.sheetData.otherFeaturesDescription : null;
            storyCharacterRequest.character_contexture_id = bodyTypesDatabaseProxy.GetDatabaseIdFromAppId((int)characterData.bodyType);
            storyCharacterRequest.slot_index = characterData.slotIndex;

            if (!isAbstractCharacter)
            {
                // ToHtmlStringRGB returns six hex digits with no leading "#", so the "#" is added
                // here. Pure red, for example, is sent as "#FF0000", the same form that
                // TryParseHtmlString reads when loading.
                storyCharacterRequest.skin_color = "#" + ColorUtility.ToHtmlStringRGB(characterData.skinColor);
                storyCharacterRequest.hair_color = "#" + ColorUtility.ToHtmlStringRGB(characterData.hairColor);
                storyCharacterRequest.character_head_id = headsDatabaseProxy.GetDatabaseIdFromAppId(characterData.head.item.id);
                storyCharacterRequest.character_face_id = facesDatabaseProxy.GetDatabaseIdFromAppId(characterData.face.item.id);
                storyCharacterRequest.character_body_id = bodiesDatabaseProxy.GetDatabaseIdFromAppId(characterData.body.item.id);
                storyCharacterRequest.character_expression_id = expressionsDatabaseProxy.GetDatabaseIdFromAppId(characterData.expression.item.id);
            }
            else
            {
                storyCharacterRequest.asset_id = elementsDatabaseProxy.GetDatabaseIdFromAppId(characterData.objectId);
            }

            storyCharacterRequest.thumb = fullImage;
            storyCharacterRequest.icon = iconImage;

            storyCharacterRequest.thumb_file_name = thumbFileName;
            storyCharacterRequest.icon_file_name = iconFileName;

            return storyCharacterRequest;
        }

        /// <summary>
        /// Gets the phase request.
        /// </summary>
        /// <returns>The phase request.</returns>
        public PhaseRequest GetPhaseRequest(
            CharacterData[] addedCharacters,
            StageScenario scenario,
            List<StageElement> stageElements,
            StageMusic music,
            int[] storyCharactersIds,
            int[] phaseCharactersIds,
            int storyId,
            int stageIndex,
            string storyText,
            float stagePosX)
        {
            return new PhaseRequest
            {
                story_id = storyId,
                stage_id = scenariosDatabaseProxy.GetDatabaseIdFromAppId(scenario.ObjectId),
                music_asset_id = musicDatabaseProxy.GetDatabaseIdFromAppId(music.ObjectId),
                phase_status_id = 3, // We do not use the phase status
                order = stageIndex,
                text = storyText,
                is_day = (scenario.contentObject.item.scenarioType == ScenarioType.Day ? 1 : 0),
                annotations = "placeholder",
                key_words = "placeholder",
                stage_position_x = stagePosX,
                is_finished = 1,
                assets = GetPhaseAssetsForStage(stageElements),
                characters = GetPhaseCharactersForStage(addedCharacters, storyCharactersIds, phaseCharactersIds, stageIndex)
            };
        }

        /// <summary>
        /// Gets the story objective identifier.
        /// </summary>
        /// <returns>The story objective identifier.</returns>
        /// <param name="localAchievementIndex">Achievement index.</param>
        public int GetStoryObjectiveId(int localAchievementIndex)
        {
            // Translate objective id...
            // We need to request objectives using their ID in the backend.
            return localAchievementsDatabaseProxy.GetDatabaseIdFromAppId(localAchievementIndex);
        }

        /// <summary>
        /// Creates the story data structure.
        /// </summary>
        /// <param name="story">Story.</param>
        public void CreateBaseStoryData(Story story, Action<StoryData> onCreated, Action onError)
        {
            List<Phase> stagesData = story.story_phase;
            List<StoryCharacter> storyCharacters = story.story_characters;
            List<StoryObjective> storyObjectives = story.story_objectives;

            // Stages that are missing get the id -1. For example, a story with two phases gets the
            // ids [a, b, -1], a lastCompletedStageIndex of 1 and a completed value of false. A
            // story with no phases has a lastCompletedStageIndex of -1.
            int[] storyStages = new int[StoryData.StagesCount];
            int indexLastPhase = (stagesData != null) ? stagesData.Count - 1 : -1;
            bool storyCompleted = (stagesData != null) && stagesData.Count == StoryData.StagesCount;
            bool charactersExist = storyCharacters != null;
            bool objectivesExist = storyObjectives != null;
            bool thumbnailExists = !string.IsNullOrEmpty(story.thumbnail_url);
            bool thumbnailFetched = !thumbnailExists;

            for (int j = 0; j < StoryData.StagesCount; j++)
            {
                storyStages[j] = stagesData != null && j < stagesData.Count ? stagesData[j].id : -1;
            }

            StoryData storyData = new StoryData()
            {
                id = story.id,
                name = story.name,
                stageIds = storyStages,
                lastCompletedStageIndex = indexLastPhase,
                activityId = story.activity.id != 0 ? story.activity.id : -1,
                completed = storyCompleted
            };

            if (charactersExist)
            {
                storyData.storyCharacters = storyCharacters;

                for (int i = 0; i < storyCharacters.Count; i++)
                {
                    // Character ids are stored by slot, not by list order. LoadStoryStageData
                    // later searches this array to find each phase character's slot.
                    int slotIndex = Convert.ToInt32(storyCharacters[i].slot_index);
                    storyData.storyCharactersIds[slotIndex] = storyCharacters[i].id;
                }
            }

            if (objectivesExist)
            {
                for (int i = 0; i < storyObjectives.Count; i++)
                {
                    int achievementIndex = localAchievementsDatabaseProxy.GetAppIdFromDatabaseId(storyObjectives[i].objective_id);
                    // Objectives with no local achievement translate to -1 and are ignored.
                    if (achievementIndex != -1)
                    {
                        storyData.localAchievementsUnlocked[achievementIndex] = true;
                    }
                }
            }

            // When there is a thumbnail, onCreated only runs after the download completes. Without
            // one, it runs synchronously.
            if (thumbnailExists)
            {
                ImageDownloadUtility.GetSprite(story.thumbnail_url, (sprite) =>
                {
                    thumbnailFetched = true;
                    storyData.thumbnailSprite = sprite;
                    onCreated?.Invoke(storyData);
                });
            }
            else
            {
                onCreated?.Invoke(storyData);
            }
        }

        /// <summary>
        /// Loads the characters for story.
        /// </summary>
        /// <returns>The characters for story.</returns>
        /// <param name="storyData">Story data.</param>
        public void LoadCharactersForStory(StoryData storyData, Action onLoaded, Action onError)
        {
            // When the characters list is missing, neither callback is raised, so the caller gets
            // no completion.
            if (storyData.storyCharacters == null)
            {
                Debug.LogWarning($"The story data provided doesn't yet have the story characters to be loaded.", gameObject);
                return;
            }

            List<StoryCharacter> storyCharacters = storyData.storyCharacters;

            if (storyCharacters.Count > 0)
            {
                CharacterData[] addedCharacters = new CharacterData[StoryData.CharacterSlotsCount];
                int charactersFetchedCount = 0;
                for (int i = 0; i < storyCharacters.Count; i++)
                {
                    GetCharacterData(
                        storyCharacters[i],
                        (characterData, databaseId) =>
                        {
                            int slot = characterData.slotIndex;
                            addedCharacters[slot] = characterData;

                            // The array is assigned only once every character has loaded, so
                            // addedCharacters never holds a partly filled set. An empty list
                            // completes at once.
                            if (++charactersFetchedCount == storyCharacters.Count)
                            {
                                storyData.addedCharacters = addedCharacters;
                                onLoaded?.Invoke();
                            }
                        },
                        () => { onError?.Invoke(); });
                }
            }
            else
            {
                onLoaded?.Invoke();
            }
        }

        /// <summary>
        /// Loads the stage data of a story.
        /// </summary>
        /// <returns>The story stage data.</returns>
        /// <param name="storyData">Story data.</param>
        /// <param name="phase">Phase (or stage) data.</param>
        public void LoadStoryStageData(StoryData storyData, Phase phase, Action onLoaded, Action onError)
        {
            // We need to complete this differently from character loading for streamlining and since stage content is not on
            // content manager, but rather in Stage manager
            int stageIndex = phase.order;

            // Assets for the current stage
            bool charactersExist = phase.characters != null && phase.characters.Length > 0;
            bool assetsExist = phase.assets != null && phase.assets.Length > 0;
            int elementsFetchedCount = 0;

            StageLoadProgress stageLoadProgress = new StageLoadProgress();

            storyData.textsPerStage[stageIndex] = phase.text;

            if (charactersExist)
            {
                for (int i = 0; i < phase.characters.Length; i++)
                {
                    PhaseCharacter phaseCharacter = phase.characters[i];
                    // Phase characters are matched to slots through their story character id. A
                    // phase character whose id is not among the story's characters is skipped.
                    int currentCharacterSlotIndex = Array.FindIndex(storyData.storyCharactersIds, (id) => id == phaseCharacter.story_character_id);

                    if (currentCharacterSlotIndex == -1)
                    {
                        continue;
                    }

                    CharacterData currentCharacter = storyData.addedCharacters[currentCharacterSlotIndex];
                    storyData.phaseCharactersIdsPerStage[stageIndex][currentCharacterSlotIndex] = phaseCharacter.id;
                    LoadCharacterTransformationsForStage(currentCharacter, phaseCharacter, stageIndex);
                }
            }

            if (assetsExist)
            {
                for (int i = 0; i < phase.assets.Length; i++)
                {
                    // The loop index is copied so that each callback reads its own phase asset and
                    // not the final value of i.
                    int index = i;
                    elementFetcher.FetchContent(
                        phase.assets[i].asset_id,
                        (element) =>
                        {
                            // Flag that we've retrieved another object
                            elementsFetchedCount++;

                            if (storyData.elementsPerStage[stageIndex] == null)
                            {
                                storyData.elementsPerStage[stageIndex] = new List<StageElement>();
                            }

                            // Add each of these references as active in the system, in
                            // this way, we mark these as in use, they won't be released
                            // freeing important space and keeping in memory this content.
                            AddressableAssetsManager.Instance.AddActiveReference(element.ItemReference);
                            AddressableAssetsManager.Instance.AddActiveReference(element.ContentReference);

                            // Elements are added in the order their fetches complete, which may
                            // differ from the order of the phase's assets.
                            storyData.elementsPerStage[stageIndex].Add(GetStageElement(element, phase.assets[index]));

                            // Flag that we've retrieved all stage objects
                            if (elementsFetchedCount == phase.assets.Length)
                            {
                                stageLoadProgress.elementsLoaded = true;
                            }

                            if (stageLoadProgress.IsStageReady())
                            {
                                onLoaded?.Invoke();
                            }
                        },
                        () => { onError?.Invoke(); });
                }
            }
            else
            {
                // With no assets, the elements flag is set straight away, so readiness depends
                // only on the other three loads.
                stageLoadProgress.elementsLoaded = true;
            }

            GetStageThumbnail(phase, (thumbnail, stageImageId) =>
            {
                stageLoadProgress.thumbnailLoaded = true;
                storyData.stageScreenshots[stageIndex] = thumbnail;
                storyData.stageImageIds[stageIndex] = stageImageId;

                if (stageLoadProgress.IsStageReady())
                {
                    onLoaded?.Invoke();
                }
            });

            scenarioFetcher.FetchContent(
                phase.stage.id,
                (scenario) =>
                {
                    stageLoadProgress.scenarioLoaded = true;
                    storyData.stagesScenarios[stageIndex] = new StageScenario
                    {
                        contentObject = scenario
                    };
                    // The camera is placed at the saved horizontal stage position, with a fixed z
                    // of -10 and y of 0.
                    storyData.cameraPositions[stageIndex] = new Vector3(phase.stage_position_x, 0, -10f);

                    // Add each of these references as active in the system, in
                    // this way, we mark these as in use, they won't be released
                    // freeing important space and keeping in memory this content.
                    AddressableAssetsManager.Instance.AddActiveReference(scenario.ItemReference);
                    AddressableAssetsManager.Instance.AddActiveReference(scenario.ContentReference);

                    if (stageLoadProgress.IsStageReady())
                    {
                        onLoaded?.Invoke();
                    }
                },
                () => { onError?.Invoke(); });

            musicFetcher.FetchContent(
                phase.music_asset_id,
                (music) =>
                {
                    stageLoadProgress.musicLoaded = true;
                    storyData.stagesMusic[stageIndex] = new StageMusic
                    {
                        contentObject = music
                    };

                    // Add each of these references as active in the system, in
                    // this way, we mark these as in use, they won't be released
                    // freeing important space and keeping in memory this content.
                    AddressableAssetsManager.Instance.AddActiveReference(music.ItemReference);
                    AddressableAssetsManager.Instance.AddActiveReference(music.ContentReference);

                    if (stageLoadProgress.IsStageReady())
                    {
                        onLoaded?.Invoke();
                    }
                },
                () => { onError?.Invoke(); });
        }

        /// <summary>
        /// Gets the scenario with the database id given.
        /// </summary>
        /// <param name="databaseId">Database id for the searched scenario.</param>
        /// <param name="onFetched">Callback for when we have fetched the scenario.</param>
        public void GetScenario(int databaseId, Action<AddressableContent<ScenarioContentData, ScenarioItemData>> onFetched)
        {
            // Failures are only logged here, so onFetched is not called when a fetch fails.
            scenarioFetcher.FetchContent(databaseId, onFetched, () => { Debug.LogError("Could not fetch the scenario with the ID given."); });
        }

        /// <summary>
        /// Gets the element with the database id given.
        /// </summary>
        /// <param name="databaseId">Database id for the searched element.</param>
        /// <param name="onFetched">Callback for when we have fetched the element.</param>
        public void GetElement(int databaseId, Action<AddressableContent<ElementContentData, ElementItemData>> onFetched)
        {
            elementFetcher.FetchContent(databaseId, onFetched, () => { Debug.LogError("Could not fetch the element with the ID given."); });
        }

        /// <summary>
        /// Gets the music with the database id given.
        /// </summary>
        /// <param name="databaseId">Database id for the searched music.</param>
        /// <param name="onFetched">Callback for when we have fetched the music.</param>
        public void GetMusic(int databaseId, Action<AddressableContent<MusicContentData, MusicItemData>> onFetched)
        {
            musicFetcher.FetchContent(databaseId, onFetched, () => { Debug.LogError("Could not fetch the music with the ID given."); });
        }

        /// <summary>
        /// Releases the unused fetched assets from the scene.
        /// </summary>
        public void ReleaseUnusedFetchedAssets()
        {
            // The Abstract body type is skipped because Start creates no fetchers for it. Indexing
            // the dictionaries with that key would throw.
            for (int i = 0; i < (int)BodyType.COUNT; i++)
            {
                if (i != (int)BodyType.Abstract)
                {
                    headFetchers[(BodyType)i].DisposeUnusedAssets();
                    faceFetchers[(BodyType)i].DisposeUnusedAssets();
                    bodyFetchers[(BodyType)i].DisposeUnusedAssets();
                }
            }

            expressionFetcher.DisposeUnusedAssets();
            scenarioFetcher.DisposeUnusedAssets();
            elementFetcher.DisposeUnusedAssets();
            musicFetcher.DisposeUnusedAssets();
        }
        #endregion
    }
}
