/*
 * Outgoing phase data: it mirrors Phase but sends the stage as stage_id, has no id or images, and
 * adds a _method string alongside the placed asset and character arrays.
 */
using PrivaNia.Communication.Model;
using System;

namespace PrivaNia.Communication.Requests
{
    [Serializable]
    public class PhaseRequest
    {
        public string _method;
        public int story_id;
        public int stage_id;
        public int music_asset_id;
        public int phase_status_id;
        public int order;
        public string text;
        public string annotations;
        public string key_words;
        public float stage_position_x;
        public int is_finished;
        public int is_day;
        public PhaseAsset[] assets;
        public PhaseCharacter[] characters;
    }
}
