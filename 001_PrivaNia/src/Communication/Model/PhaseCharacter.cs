/*
 * Placement of a story character in a phase: expression id, position, scale and rotation, with the
 * flip and hidden flags stored as integers.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class PhaseCharacter
    {
        public int id;
        public int story_character_id;
        public int expression_id;
        public float position_x;
        public float position_y;
        public float scale;
        public float rotation;
        public int horizontal_flip;
        public int is_hidden;
        /// <summary>
        /// Each hand and foot has its own x, y and rotation, giving twelve limb fields in all.
        /// </summary>
        public float left_hand_position_x;
        public float left_hand_position_y;
        public float left_hand_rotation;
        public float right_hand_position_x;
        public float right_hand_position_y;
        public float right_hand_rotation;
        public float left_foot_position_x;
        public float left_foot_position_y;
        public float left_foot_rotation;
        public float right_foot_position_x;
        public float right_foot_position_y;
        public float right_foot_rotation;
    }
}
