/*
 * Spawns characters and stage objects from prefabs, dresses them from their data, restores their
 * per-stage transforms and keeps a registry of what is on stage. The public Spawn methods check a
 * cap, pick a prefab and call SpawnAsset. SpawnAsset runs either the humanoid setup (rig, head,
 * face, skin, collider, limb targets) or the flat-sprite setup, then applies position, rotation,
 * scale, flip and visibility. SaveStageAssetsTransformations writes the live transforms back into
 * the same data fields the Apply methods read, indexed by stage for characters, so a stage that is
 * saved and spawned again gets its layout back. Removal searches the two registries by data
 * object, while the character lookups match by slotIndex.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    public class AssetSpawner : MonoBehaviour
    {
        /// <summary>
        /// Caps spawnedCharacters in both SpawnCharacter overloads and sizes the default
        /// spawn-point array.
        /// </summary>
        private const int maxCharactersOnStage = 4;

        /// <summary>
        /// One transform per character slot, indexed by CharacterData.slotIndex. Its localPosition
        /// is used as a character's position when none is saved for the stage, and the
        /// SpawnCharacter overload without a stage index parents the new character under the first
        /// entry that has no children.
        /// </summary>
        [SerializeField] private Transform[] characterSpawnPoints = new Transform[maxCharactersOnStage];

        [Header("Prefabs")]
        [SerializeField] private GameObject characterPrefab;
        [SerializeField] private GameObject objectPrefab;

        [Header("Containers & Spawn Points")]
        [SerializeField] private Transform charactersContainer;
        [SerializeField] private Transform objectsContainer;

        [Header("Settings")]
        [SerializeField, Range(0.25f, 1f)] private float initialCharacterScaleFactor = 0.5f;
        /// <summary>
        /// Checked by SpawnObject; at 0, every object spawn is refused with a warning.
        /// </summary>
        [SerializeField, Range(0, 100)] private int maxSpawnedObjects = 50;

        /// <summary>
        /// Registries of live spawns: each pair ties a data object to the SpriteTransformer of its
        /// instance, and saving, removal and the lookups all search these lists.
        /// </summary>
        private System.Collections.Generic.List<AssetTransformerPair<CharacterData>> spawnedCharacters = new System.Collections.Generic.List<AssetTransformerPair<CharacterData>>();
        private System.Collections.Generic.List<AssetTransformerPair<StageElement>> spawnedObjects = new System.Collections.Generic.List<AssetTransformerPair<StageElement>>();

        /// <summary>
        /// Builds one instance and returns its SpriteTransformer. Setup runs before the basic
        /// transformations because both setup paths call SetActive(true), so a hidden character can
        /// only be switched off afterwards. stageIndex selects which saved slot a character reads;
        /// objects ignore it.
        /// </summary>
        private SpriteTransformer SpawnAsset<T>(GameObject assetPrefab, Transform container, T assetData, int stageIndex = 0) where T : class
        {
            SpriteTransformer spriteTransformer = null;
            GameObject asset = Instantiate(assetPrefab, container);
            spriteTransformer = asset.GetComponent<SpriteTransformer>();
            BoxCollider2D collider = asset.GetComponent<BoxCollider2D>();
            CharacterData characterData = assetData as CharacterData;
            StageElement stageElement = assetData as StageElement;
            bool isCharacter = characterData != null;

            if (characterData != null && characterData.bodyType != BodyType.Abstract)
            {
                // Set up a humanoid character
                SetUpHumanoidCharacter(asset, characterData, spriteTransformer, collider, stageIndex);
            }
            else
            {
                // Set up an object or an abstract character
                SetUpObject(asset, assetData, collider);
            }

            // Branches on data type, not body type: an abstract character is set up as a flat
            // sprite above, but it is still positioned from its per-stage character slots here.
            if (isCharacter)
            {
                ApplyBasicCharacterTransformations(characterData, spriteTransformer, stageIndex);
            }
            else
            {
                ApplyBasicObjectTransformations(stageElement, spriteTransformer);
            }

            return spriteTransformer;
        }

        /// <summary>
        /// Returns the world-space axis-aligned box around the four sprite corners, so a rotated
        /// sprite gets a box that covers its rotated corners. Example: centre (0, 1) with corners
        /// at x ±0.5 and y 0 or 2 gives size (1, 2) and extents (0.5, 1).
        /// </summary>
        private Bounds GetCharacterBounds(SpriteTransformer spriteTransformer)
        {
            // The box starts as a point at the sprite's centre, so only the four corners widen it.
            Bounds spriteBounds = new(spriteTransformer.GetCenterWorldPos(), Vector3.zero);
            Vector3 v1 = spriteTransformer.GetTopLeftVertexWorldPos();
            Vector3 v2 = spriteTransformer.GetBottomLeftVertexWorldPos();
            Vector3 v3 = spriteTransformer.GetTopRightVertexWorldPos();
            Vector3 v4 = spriteTransformer.GetBottomRightVertexWorldPos();

            spriteBounds.Encapsulate(v1);
            spriteBounds.Encapsulate(v2);
            spriteBounds.Encapsulate(v3);
            spriteBounds.Encapsulate(v4);

            return spriteBounds;
        }

        /// <summary>
        /// Builds a posable character. The rig prefab from the body content is instantiated under
        /// the asset, and CharacterBody then applies masks, head, this stage's face and skin colour
        /// before the collider is fitted and the limb targets are restored.
        /// </summary>
        private void SetUpHumanoidCharacter(GameObject asset, CharacterData characterData, SpriteTransformer spriteTransformer, BoxCollider2D collider, int stageIndex)
        {
            //Set up the body.
            CharacterBody characterBody = Instantiate(characterData.body.content.rigPrefab, asset.transform).GetComponent<CharacterBody>();

            // The face sprite is picked by casting this stage's entry in Expressions to int and
            // indexing facialExpressions, so that array needs an entry for every expression value
            // in use.
            CharacterHeadContentData headContentData = characterData.head.content;
            CharacterFaceContentData faceContentData = characterData.face.content;
            CharacterBodyContentData bodyContentData = characterData.body.content;
            CharacterExpressionContentData expressionContentData = characterData.expression.content;

            // Change masks
            characterBody.SetBodyMasks(bodyContentData.mask);
            // Change head
            characterBody.ChangeHead(headContentData.sprite, headContentData.mask, characterData.skinColor, characterData.hairColor, headContentData.jointOffset);
            // Change face
            characterBody.ChangeFace(faceContentData.facialExpressions[(int)characterData.Expressions[stageIndex]]);
            // Change skin color
            characterBody.ChangeSkinColor(characterData.skinColor);

            // Activated here; if the character is hidden for this stage, SpawnAsset switches it
            // off again afterwards.
            asset.SetActive(true);

            // Figure out the bounds of the sprite and expand the collider accordingly.
            Bounds spriteBounds = GetCharacterBounds(spriteTransformer);
            // An offset of half the height lifts the box so its bottom edge sits at the asset's
            // origin: with a unit-scale prefab, a bounds height of 2 gives offset y 1 and a box
            // spanning local y 0 to 2. The size is measured before SpawnAsset applies the stage
            // scale factor.
            collider.offset = new Vector2(0, spriteBounds.extents.y);
            collider.size = spriteBounds.size;

            // Apply the stored hand and foot target transformations
            ApplyHumanoidTransformations(characterData, spriteTransformer, stageIndex);
        }

        /// <summary>
        /// Handles stage objects and abstract characters. It puts the data's full sprite onto the
        /// first SpriteRenderer in the hierarchy, inactive ones included, and sizes the collider to
        /// it. Unlike the humanoid path, it leaves the collider offset as it is in the prefab.
        /// </summary>
        private void SetUpObject(GameObject asset, object assetData, BoxCollider2D collider)
        {
            SpriteRenderer characterSpriteRenderer = asset.GetComponentInChildren<SpriteRenderer>(true);
            asset.SetActive(true);

            characterSpriteRenderer.sprite = assetData is CharacterData ? (assetData as CharacterData).fullBodySprite : (assetData as StageElement).contentObject.content.fullSprite;
            // The collider is sized from the sprite just assigned, not the prefab's placeholder.
            collider.size = characterSpriteRenderer.bounds.size;
        }

        /// <summary>
        /// Copies a character's live transform into its slot for this stage. IsHidden is stored as
        /// the inverse of activeSelf, so a character hidden through SetCharacterVisible is saved as
        /// hidden.
        /// </summary>
        private void SaveBasicCharacterTransformations(CharacterData characterData, SpriteTransformer spriteTransformer, int stageIndex)
        {
            characterData.Positions[stageIndex] = spriteTransformer.GetLocalPosition();
            characterData.Rotations[stageIndex] = spriteTransformer.GetLocalRotation();
            characterData.ScaleFactors[stageIndex] = spriteTransformer.GetScaleFactor();
            characterData.Flipped[stageIndex] = spriteTransformer.IsFlipped();
            characterData.IsHidden[stageIndex] = !spriteTransformer.gameObject.activeSelf;
        }

        /// <summary>
        /// Objects have one set of fields rather than per-stage arrays, so each save overwrites the
        /// previous values, whatever the current stage.
        /// </summary>
        private void SaveBasicObjectTransformations(StageElement stageElement, SpriteTransformer spriteTransformer)
        {
            stageElement.Position = spriteTransformer.GetLocalPosition();
            stageElement.Rotation = spriteTransformer.GetLocalRotation();
            stageElement.ScaleFactor = spriteTransformer.GetScaleFactor();
            stageElement.Flipped = spriteTransformer.IsFlipped();
        }

        /// <summary>
        /// Stores each limb target's local position and only its z Euler angle, which Unity reports
        /// in the 0 to 360 range. ApplyHumanoidTransformations rebuilds the rotation from that
        /// angle alone, so x and y rotation are not kept.
        /// </summary>
        private void SaveHumanoidTransformations(CharacterData characterData, SpriteTransformer spriteTransformer, int stageIndex)
        {
            Transform leftHand = spriteTransformer.GetLeftHandTarget();
            Transform rightHand = spriteTransformer.GetRightHandTarget();
            Transform leftFoot = spriteTransformer.GetLeftFootTarget();
            Transform rightFoot = spriteTransformer.GetRightFootTarget();

            // Positions
            characterData.LeftHandTargetPositions[stageIndex] = leftHand.localPosition;
            characterData.RightHandTargetPositions[stageIndex] = rightHand.localPosition;
            characterData.LeftFootTargetPositions[stageIndex] = leftFoot.localPosition;
            characterData.RightFootTargetPositions[stageIndex] = rightFoot.localPosition;

            // Rotations
            characterData.LeftHandTargetRotations[stageIndex] = leftHand.localRotation.eulerAngles.z;
            characterData.RightHandTargetRotations[stageIndex] = rightHand.localRotation.eulerAngles.z;
            characterData.LeftFootTargetRotations[stageIndex] = leftFoot.localRotation.eulerAngles.z;
            characterData.RightFootTargetRotations[stageIndex] = rightFoot.localRotation.eulerAngles.z;
        }

        /// <summary>
        /// Uses this stage's saved values where present; otherwise it falls back to the slot's
        /// local position, no rotation and initialCharacterScaleFactor. slotIndex must be a valid
        /// index into characterSpawnPoints. Flip is only called when Flipped is set, and a hidden
        /// character is deactivated last, after setup has turned it on.
        /// </summary>
        private void ApplyBasicCharacterTransformations(CharacterData characterData, SpriteTransformer spriteTransformer, int stageIndex)
        {
            var slot = characterSpawnPoints[characterData.slotIndex];

            // Retrieve their values if they exist, or get the default values.
            Vector3 pos = characterData.Positions[stageIndex] != null ?  characterData.Positions[stageIndex].Value : slot.localPosition;
            Quaternion rot = characterData.Rotations[stageIndex] != null ? Quaternion.Euler(0, 0, characterData.Rotations[stageIndex].Value) : Quaternion.identity;
            Vector3 scaleFactor = characterData.ScaleFactors[stageIndex] != null ? Vector3.one * characterData.ScaleFactors[stageIndex].Value : Vector3.one * initialCharacterScaleFactor;

            spriteTransformer.transform.localPosition = pos;
            spriteTransformer.transform.localRotation = rot;
            spriteTransformer.transform.localScale = scaleFactor;

            if (characterData.Flipped[stageIndex])
            {
                spriteTransformer.Flip();
            }

            if (characterData.IsHidden[stageIndex])
            {
                spriteTransformer.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Same fallbacks as for characters, except that with no saved position the instance keeps
        /// the local position it was created with under its container.
        /// </summary>
        private void ApplyBasicObjectTransformations(StageElement stageElement, SpriteTransformer spriteTransformer)
        {
            // Retrieve their values if they exist, or get the default values.
            Vector3 pos = stageElement.Position != null ? stageElement.Position.Value : spriteTransformer.GetLocalPosition();
            Quaternion rot = stageElement.Rotation != null ? Quaternion.Euler(0, 0, stageElement.Rotation.Value) : Quaternion.identity;
            Vector3 scaleFactor = stageElement.ScaleFactor != null ? Vector3.one * stageElement.ScaleFactor.Value : Vector3.one * initialCharacterScaleFactor;

            spriteTransformer.transform.localPosition = pos;
            spriteTransformer.transform.localRotation = rot;
            spriteTransformer.transform.localScale = scaleFactor;

            if (stageElement.Flipped)
            {
                spriteTransformer.Flip();
            }
        }

        /// <summary>
        /// Each hand and foot target is overwritten only when a value is saved for this stage;
        /// otherwise it keeps its current local value.
        /// </summary>
        private void ApplyHumanoidTransformations(CharacterData characterData, SpriteTransformer spriteTransformer, int stageIndex)
        {
            Transform leftHand = spriteTransformer.GetLeftHandTarget();
            Transform rightHand = spriteTransformer.GetRightHandTarget();
            Transform leftFoot = spriteTransformer.GetLeftFootTarget();
            Transform rightFoot = spriteTransformer.GetRightFootTarget();

            // Positions
            if (characterData.LeftHandTargetPositions[stageIndex] != null)
            {
                leftHand.localPosition = characterData.LeftHandTargetPositions[stageIndex].Value;
            }

            if (characterData.RightHandTargetPositions[stageIndex] != null)
            {
                rightHand.localPosition = characterData.RightHandTargetPositions[stageIndex].Value;
            }

            if (characterData.LeftFootTargetPositions[stageIndex] != null)
            {
                leftFoot.localPosition = characterData.LeftFootTargetPositions[stageIndex].Value;
            }

            if (characterData.RightFootTargetPositions[stageIndex] != null)
            {
                rightFoot.localPosition = characterData.RightFootTargetPositions[stageIndex].Value;
            }

            // Rotations
            if (characterData.LeftHandTargetRotations[stageIndex] != null)
            {
                leftHand.localRotation = Quaternion.Euler(0, 0, characterData.LeftHandTargetRotations[stageIndex].Value);
            }

            if (characterData.RightHandTargetRotations[stageIndex] != null)
            {
                rightHand.localRotation = Quaternion.Euler(0, 0, characterData.RightHandTargetRotations[stageIndex].Value);
            }

            if (characterData.LeftFootTargetRotations[stageIndex] != null)
            {
                leftFoot.localRotation = Quaternion.Euler(0, 0, characterData.LeftFootTargetRotations[stageIndex].Value);
            }

            if (characterData.RightFootTargetRotations[stageIndex] != null)
            {
                rightFoot.localRotation = Quaternion.Euler(0, 0, characterData.RightFootTargetRotations[stageIndex].Value);
            }
        }

        /// <summary>
        /// Removes the first registry entry whose data Equals the given object and destroys that
        /// entry's instance.
        /// </summary>
        private void RemoveStageAsset<T>(T assetData, System.Collections.Generic.List<AssetTransformerPair<T>> targetList) where T : class
        {
            // Search the character in the spawned characters list and in case it exists, delete it
            AssetTransformerPair<T>? potentialPair = targetList.Find(pair => pair.assetData.Equals(assetData));

            // When nothing matches, Find returns a default pair whose spriteTransformer is null,
            // so this second condition is what stops the removal.
            if (potentialPair != null && potentialPair.Value.spriteTransformer != null)
            {
                targetList.Remove(potentialPair.Value);
                Destroy(potentialPair.Value.spriteTransformer.gameObject);
            }
        }

        /// <summary>
        /// Spawns a character for a given stage under charactersContainer and restores that stage's
        /// saved transform. The spawn is refused with a warning once maxCharactersOnStage
        /// characters are registered. Abstract characters use the object prefab, since they have no
        /// rig.
        /// </summary>
        public void SpawnCharacter(CharacterData characterData, int stageIndex)
        {
            if (spawnedCharacters.Count >= maxCharactersOnStage)
            {
                Debug.LogWarning("The spawn limit for the characters has been reached.", gameObject);
                return;
            }

            // Check if the character that we want to spawn is abstract or not
            GameObject prefabToSpawn = characterData.bodyType == BodyType.Abstract ? objectPrefab : characterPrefab;

            SpriteTransformer spriteTransformer = SpawnAsset(prefabToSpawn, charactersContainer, characterData, stageIndex);

            // Store the character in the character list
            AssetTransformerPair<CharacterData> newPair = new()
            {
                assetData = characterData,
                spriteTransformer = spriteTransformer
            };

            spawnedCharacters.Add(newPair);
        }
        /// <summary>
        /// Spawns a character using stage slot 0 and returns the new GameObject, or returns null
        /// when the cap is reached.
        /// </summary>
        public GameObject SpawnCharacter(CharacterData characterData)
        {
            if (spawnedCharacters.Count >= maxCharactersOnStage)
            {
                Debug.LogWarning("The spawn limit for the characters has been reached.", gameObject);
                return null;
            }

            // Array.Find yields null when every spawn point already has a child.
            Transform freeSlot = System.Array.Find(characterSpawnPoints, slot => slot.childCount == 0);

            // Check if the character that we want to spawn is abstract or not
            GameObject prefabToSpawn = characterData.bodyType == BodyType.Abstract ? objectPrefab : characterPrefab;

            SpriteTransformer spriteTransformer = SpawnAsset(prefabToSpawn, freeSlot, characterData);

            // Store the character in the character list
            AssetTransformerPair<CharacterData> newPair = new()
            {
                assetData = characterData,
                spriteTransformer = spriteTransformer
            };

            spawnedCharacters.Add(newPair);
            return newPair.spriteTransformer.gameObject;
        }

        /// <summary>
        /// Objects are counted against their own cap, separately from characters.
        /// </summary>
        public void SpawnObject(StageElement stageElement)
        {
            if (spawnedObjects.Count >= maxSpawnedObjects)
            {
                Debug.LogWarning("The spawn limit for the objects has been reached.", gameObject);
                return;
            }

            SpriteTransformer spriteTransformer = SpawnAsset(objectPrefab, objectsContainer, stageElement);

            // Store the object in the object list
            AssetTransformerPair<StageElement> newAssetTransformerPair = new()
            {
                assetData = stageElement,
                spriteTransformer = spriteTransformer
            };
            spawnedObjects.Add(newAssetTransformerPair);
        }

        /// <summary>
        /// Writes each registered character's and object's current transform into its data.
        /// Character values go to the given stage slot, and abstract characters skip the limb
        /// targets because they have no rig. Spawning that stage later reads these values back
        /// through the Apply methods.
        /// </summary>
        public void SaveStageAssetsTransformations(int stageIndex)
        {
            // Save all the characters transformations
            for(int i = 0; i < spawnedCharacters.Count; i++)
            {
                CharacterData characterData = spawnedCharacters[i].assetData;
                SpriteTransformer spriteTransformer = spawnedCharacters[i].spriteTransformer;

                SaveBasicCharacterTransformations(characterData, spriteTransformer, stageIndex);

                if(characterData.bodyType != BodyType.Abstract)
                {
                    SaveHumanoidTransformations(characterData, spriteTransformer, stageIndex);
                }
            }

            // Save all the objects transformations
            for (int i = 0; i < spawnedObjects.Count; i++)
            {
                StageElement stageElement = spawnedObjects[i].assetData;
                SpriteTransformer spriteTransformer = spawnedObjects[i].spriteTransformer;
                
                SaveBasicObjectTransformations(stageElement, spriteTransformer);
            }
        }

        public void RemoveStageCharacter(CharacterData characterData)
        {
            RemoveStageAsset(characterData, spawnedCharacters);
        }

        public void RemoveStageObject(StageElement stageElement)
        {
            RemoveStageAsset(stageElement, spawnedObjects);
        }

        /// <summary>
        /// Matches by slotIndex rather than by reference, so it affects the first registered
        /// character in the same slot. With no match, the default pair's null spriteTransformer
        /// fails the check and nothing happens. The new state reaches IsHidden only when
        /// SaveStageAssetsTransformations runs.
        /// </summary>
        public void SetCharacterVisible(CharacterData characterData, bool isVisible)
        {
            AssetTransformerPair<CharacterData> pair = spawnedCharacters.Find(pair => pair.assetData.slotIndex == characterData.slotIndex);

            if (pair.spriteTransformer)
            {
                pair.spriteTransformer.gameObject.SetActive(isVisible);
            }
        }

        /// <summary>
        /// Changes only the displayed face, using the face content of the passed data. The
        /// expression is not written to Expressions, so respawning a stage shows the stored
        /// expression. The ?. operator skips the change when no CharacterBody is found under the
        /// instance.
        /// </summary>
        public void SetCharacterExpression(CharacterData characterData, CharacterExpression characterExpression)
        {
            AssetTransformerPair<CharacterData> pair = spawnedCharacters.Find(pair => pair.assetData.slotIndex == characterData.slotIndex);

            if (pair.spriteTransformer)
            {
                CharacterBody characterBody = pair.spriteTransformer.GetComponentInChildren<CharacterBody>(true);
                CharacterFaceContentData faceContentData = characterData.face.content;

                // Change facial expression
                characterBody?.ChangeFace(faceContentData.facialExpressions[(int)characterExpression]);
            }
        }

        /// <summary>
        /// Looks up a spawned character by slotIndex and returns null when none is registered in
        /// that slot.
        /// </summary>
        public SpriteTransformer GetSpriteTransformer(CharacterData characterData)
        {
            SpriteTransformer spriteTransformer = null;
            AssetTransformerPair<CharacterData> pair = spawnedCharacters.Find(pair => pair.assetData.slotIndex == characterData.slotIndex);

            if (pair.spriteTransformer)
            {
                spriteTransformer = pair.spriteTransformer;
            }

            return spriteTransformer;
        }

        public float GetInitialCharacterScaleFactor()
        {
            return initialCharacterScaleFactor;
        }

        /// <summary>
        /// A value type, so Find hands back copies; registry entries change only through Add and
        /// Remove.
        /// </summary>
        private struct AssetTransformerPair<T> where T : class
        {
            public T assetData;
            public SpriteTransformer spriteTransformer;
        }
    }
}
