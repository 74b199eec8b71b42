/*
 * A stage object for scenarios that also exposes the loaded item's thumbnail, or null when the
 * content object or its item is missing.
 */
using UnityEngine;

namespace PrivaNia
{
	public class StageScenario : StageObject<ScenarioContentData, ScenarioItemData>
    {
        public Sprite ThumbnailSprite 
        { 
            get
            {
                if(contentObject != null && contentObject.item != null)
                {
                    return contentObject.item.thumbnailSprite;
                }

                return null;
            }
        }
    }
}
