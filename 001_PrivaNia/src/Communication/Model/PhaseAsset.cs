/*
 * Placement of one asset in a phase by asset_id: rotation, scale, x/y/z position, and horizontal
 * and vertical flips stored as integers.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class PhaseAsset
    {
        public int asset_id;
        public float rotation;
        public float scale;
        public int horizontal_flip;
        public int vertical_flip;
        public float position_x;
        public float position_y;
        public float position_z;
    }
}
