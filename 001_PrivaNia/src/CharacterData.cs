/*
 * Holds one story character's editable state: appearance picks, colors, sheet text, sprites and
 * per-stage layout. Appearance comes from four AddressableContent fields, each pairing a content
 * type with its matching item type. Per-stage values live in parallel arrays sized
 * StoryData.StagesCount and indexed by stage, and ResetTransformationsForStage clears one stage
 * across most of them. Clone and GetClone produce a copy with its own sheet, and the two encode
 * methods turn the thumbnail or full-body sprite into PNG bytes plus a file name built from the
 * story id and slotIndex.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace PrivaNia
{
    /// <summary>
    /// Serializable so Unity can store it inline; it also appears as a menu entry through
    /// IMenuItemData.
    /// </summary>
    [Serializable]
    public class CharacterData : ICloneable, IMenuItemData
    {
        public Sprite fullBodySprite;
        public Sprite thumbnailSprite;
        public BodyType bodyType;
        /// <summary>
        /// Initialized so GetItemText and Clone can read it on a fresh instance; Clone replaces it
        /// with a new copy.
        /// </summary>
        public CharacterSheetData sheetData = new CharacterSheetData();

        public AddressableContent<CharacterHeadContentData, CharacterHeadItemData> head;
        public AddressableContent<CharacterFaceContentData, CharacterFaceItemData> face;
        public AddressableContent<CharacterBodyContentData, CharacterBodyItemData> body;
        public AddressableContent<CharacterExpressionContentData, CharacterExpressionItemData> expression;
        
        public Color skinColor;
        public Color hairColor;
        public AssetReference objectItemReference;
        public AssetReference objectReference;
        public int slotIndex;
        /// <summary>
        /// Starts at -1 rather than 0.
        /// </summary>
        public int objectId = -1;
        public int stageIndexOfAddition;
        
        /// <summary>
        /// Each per-stage array has StagesCount slots from construction; null, or false for the
        /// bool arrays, is what ResetTransformationsForStage writes back.
        /// </summary>
        public CharacterExpression[] Expressions { get; set; } = new CharacterExpression[StoryData.StagesCount];
        public Vector3?[] Positions { get; set; } = new Vector3?[StoryData.StagesCount];
        public float?[] ScaleFactors { get; set; } = new float?[StoryData.StagesCount];
        public float?[] Rotations { get; set; } = new float?[StoryData.StagesCount];
        public bool[] Flipped { get; set; } = new bool[StoryData.StagesCount];
        public bool[] IsHidden { get; set; } = new bool[StoryData.StagesCount];

        /// <summary>
        /// Limb target positions and rotations use the same stage indexing and are cleared together
        /// with the transform arrays.
        /// </summary>
        public Vector3?[] LeftHandTargetPositions { get; set; } = new Vector3?[StoryData.StagesCount];
        public Vector3?[] RightHandTargetPositions { get; set; } = new Vector3?[StoryData.StagesCount];
        public Vector3?[] LeftFootTargetPositions { get; set; } = new Vector3?[StoryData.StagesCount];
        public Vector3?[] RightFootTargetPositions { get; set; } = new Vector3?[StoryData.StagesCount];
        public float?[] LeftHandTargetRotations { get; set; } = new float?[StoryData.StagesCount];
        public float?[] RightHandTargetRotations { get; set; } = new float?[StoryData.StagesCount];
        public float?[] LeftFootTargetRotations { get; set; } = new float?[StoryData.StagesCount];
        public float?[] RightFootTargetRotations { get; set; } = new float?[StoryData.StagesCount];

        public bool wasAddedThroughStoryChanges;

        /// <summary>
        /// Shared by both encode methods. The whole texture behind the sprite is encoded, not only
        /// the sprite's rect. With type thumbnail, story 7 and slotIndex 2 the name is
        /// character_thumbnail_7_2.png; a missing sprite yields null bytes and a null name, so
        /// callers must check both.
        /// </summary>
        private byte[] GetEncodedImage(Sprite sprite, string imageTypeName, int storyId, out string fileName)
        {
            byte[] imageBytes;
            
            if (sprite)
            {
                imageBytes = sprite.texture.EncodeToPNG();
                fileName = $"character_{imageTypeName}_{storyId}_{slotIndex}.png";
            }
            else
            {
                imageBytes = null;
                fileName = null;
            }
            
            return imageBytes;
        }

        /// <summary>
        /// The menu entry shows the full-body sprite and the sheet name; IsNew is always false for
        /// characters.
        /// </summary>
        public Sprite GetItemSprite() { return fullBodySprite; }
        public string GetItemText() { return sheetData.name; }
        public bool IsNew() { return false; }

        /// <summary>
        /// MemberwiseClone copies field values, so the per-stage arrays, sprites and asset
        /// references are shared with the original; only sheetData gets a new instance. Writing a
        /// stage entry through a clone's array also changes the original.
        /// </summary>
        public object Clone()
        {
            var data = this.MemberwiseClone() as CharacterData;
            data.sheetData = new CharacterSheetData
            {
                name = this.sheetData.name,
                age = this.sheetData.age,
                likesDescription = this.sheetData.likesDescription,
                dislikesDescription = this.sheetData.dislikesDescription,
                otherFeaturesDescription = this.sheetData.otherFeaturesDescription
            };
            return data;
        }
        
        /// <summary>
        /// stageIndex must lie between 0 and StagesCount - 1, or an IndexOutOfRangeException is
        /// thrown. Expressions and appearance are left as they are; only transform, visibility and
        /// limb-target entries are cleared.
        /// </summary>
        public void ResetTransformationsForStage(int stageIndex)
        {
            Positions[stageIndex] = null;
            ScaleFactors[stageIndex] = null;
            Rotations[stageIndex] = null;
            Flipped[stageIndex] = false;
            IsHidden[stageIndex] = false;
            LeftHandTargetPositions[stageIndex] = null;
            RightHandTargetPositions[stageIndex] = null;
            LeftFootTargetPositions[stageIndex] = null;
            RightFootTargetPositions[stageIndex] = null;
            LeftHandTargetRotations[stageIndex] = null;
            RightHandTargetRotations[stageIndex] = null;
            LeftFootTargetRotations[stageIndex] = null;
            RightFootTargetRotations[stageIndex] = null;
        }

        /// <summary>
        /// Wraps Clone so that null input returns null instead of throwing.
        /// </summary>
        public static CharacterData GetClone(CharacterData characterData)
        {
            return characterData == null ? null : characterData.Clone() as CharacterData;
        }

        /// <summary>
        /// The thumbnail and full-body encodes differ only in which sprite they pass and the type
        /// word in the file name.
        /// </summary>
        public byte[] GetEncodedThumbnailImage(int storyId, out string fileName)
        {
            return GetEncodedImage(thumbnailSprite, "thumbnail", storyId, out fileName);
        }

        public byte[] GetEncodedFullBodyImage(int storyId, out string fileName)
        {
            return GetEncodedImage(fullBodySprite, "full_body", storyId, out fileName);
        }
    }

    /// <summary>
    /// Free-text character sheet that CharacterData.Clone copies field by field, so any field added
    /// here must also be added there.
    /// </summary>
    public class CharacterSheetData : IEquatable<CharacterSheetData>
    {
        public string name;
        public string age;
        public string likesDescription;
        public string dislikesDescription;
        public string otherFeaturesDescription;

        /// <summary>
        /// Compares all five fields with ordinal string equality, so a null string and an empty
        /// string count as different.
        /// </summary>
        public bool Equals(CharacterSheetData other)
        {
            return
                name == other.name &&
                age == other.age &&
                likesDescription == other.likesDescription &&
                dislikesDescription == other.dislikesDescription &&
                otherFeaturesDescription == other.otherFeaturesDescription;
        }

        public void Reset()
        {
            name = null;
            age = null;
            likesDescription = null;
            dislikesDescription = null;
            otherFeaturesDescription = null;
        }
        
        /// <summary>
        /// Only the name counts: a sheet with a name and nothing else passes, while a null or empty
        /// name fails however much else is filled in.
        /// </summary>
        public bool IsSufficientlyComplete()
        {
            return !string.IsNullOrEmpty(name);
        }
    }
}
