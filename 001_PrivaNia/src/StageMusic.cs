/*
 * A stage object typed for music content and items, adding no members.
 */
using UnityEngine;

namespace PrivaNia
{
	public class StageMusic : StageObject<MusicContentData, MusicItemData>
    {

	}    
}
