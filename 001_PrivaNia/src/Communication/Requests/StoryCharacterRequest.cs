/*
 * Outgoing story character data: text fields, colours, slot and story ids, and thumbnail and icon
 * bytes with their file names.
 */
using System;

namespace PrivaNia.Communication.Requests
{
    [Serializable]
    public class StoryCharacterRequest
    {
        public string name;
        public string age;
        public string likes;
        public string dislikes;
        public string other;

        /// <summary>
        /// These ids, like asset_id, default to -1 rather than 0 when the caller leaves them unset.
        /// </summary>
        public int character_contexture_id = -1;
        public int character_face_id = -1;
        public int character_head_id = -1;
        public int character_body_id = -1;
        public int character_expression_id = -1;

        public int slot_index;
        public int asset_id = -1;
        public int story_id;
        public string skin_color;
        public string hair_color;

        public byte[] thumb;
        public byte[] icon;
        public string thumb_file_name;
        public string icon_file_name;
    }
}
