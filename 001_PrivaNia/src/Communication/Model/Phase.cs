/*
 * Serializable story phase: order, text fields, stage offset, and is_finished and is_day held as
 * integers, along with nested records.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class Phase
    {
        public int id;
        public int story_id;
        public int music_asset_id;
        public int phase_status_id;
        public int order;
        public string text;
        public string annotations;
        public string key_words;
        public float stage_position_x;
        public int is_finished;
        public int is_day;
        /// <summary>
        /// Nests the whole Stage, plus arrays of images, placed assets and placed characters.
        /// </summary>
        public Stage stage;
        public PhaseImage[] images;
        public PhaseAsset[] assets;
        public PhaseCharacter[] characters;
    }
}
