/*
 * Holds character heads, stored as CharacterBodyPart. The list response exposes them as
 * IDatabaseObject items through ResponseItems, which builds a new list from character_heads on
 * each read, so that field must be non-null. The post response carries a single head.
 */
using PrivaNia.Communication.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrivaNia.Communication.Responses
{
    #region GetCharacterHeadsResponse
    [Serializable]
    public class GetCharacterHeadsResponse : Response, IGetItemsResponse
    {
        public List<CharacterBodyPart> character_heads;

        #region Callback
        public List<IDatabaseObject> ResponseItems => character_heads.OfType<IDatabaseObject>().ToList();
        #endregion
    }
    #endregion

    #region PostCharacterHeadsResponse
    [Serializable]
    public class PostCharacterHeadsResponse : Response
    {
        public CharacterBodyPart character_head;
    }
    #endregion
}
