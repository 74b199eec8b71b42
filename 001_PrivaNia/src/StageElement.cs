/*
 * A stage object for elements that exposes the loaded item's thumbnail together with per-element
 * placement values and a flip flag.
 */
using UnityEngine;
using PrivaNia.Communication.Model;
using UnityEngine.AddressableAssets;


namespace PrivaNia
{
	public class StageElement : StageObject<ElementContentData, ElementItemData>
    {
        public Sprite ThumbnailSprite 
        { 
            get
            {
                // Returns null rather than throwing when the content object or its item is
                // missing.
                if(contentObject != null && contentObject.item != null)
                {
                    return contentObject.item.thumbnailSprite;
                }

                return null;
            }
        }

        /// <summary>
        /// Nullable, so null means no value was set, which is distinct from zero.
        /// </summary>
        public Vector3? Position { get; set; }
        public float? ScaleFactor { get; set; }
        public float? Rotation { get; set; }
        public bool Flipped { get; set; }
	}    
}
