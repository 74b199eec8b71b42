/*
 * Base class for stage objects that hold an addressable content object and expose its references,
 * id and name. Each property returns null, or -1 for the id, when the content object or its item
 * is missing.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace PrivaNia
{
	public abstract class StageObject<CT, IT> where CT : ScriptableObject where IT : ItemData
	{
        public AddressableContent<CT, IT> contentObject;

        public AssetReference ItemReference
        { 
            get
            {
                if(contentObject != null)
                {
                    return contentObject.ItemReference;
                }

                return null;
            }
        }

		/// <summary>
		/// The content reference is read through the item, so a content object whose item is null
		/// throws here instead of returning null.
		/// </summary>
		public AssetReference ContentReference
		{
			get
			{
				if (contentObject != null)
				{
					return contentObject.ContentReference;
				}

				return null;
			}
		}

		/// <summary>
		/// Returns -1 when the content object or its item is missing.
		/// </summary>
		public int ObjectId
        {
            get
            {
                if(contentObject != null && contentObject.item != null)
                {
                    return contentObject.item.id;
                }

                return -1;
            }
        }

        public string ObjectName
        {
            get
            {
                if(contentObject != null && contentObject.item != null)
                {
                    return contentObject.item.name;
                }
                
                return null;
            }
        }
    }    
}
