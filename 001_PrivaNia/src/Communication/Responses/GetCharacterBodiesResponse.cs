/*
 * Holds character body parts. The list response exposes them as IDatabaseObject items through
 * ResponseItems, which builds a new list from character_bodies on each read, so that field must be
 * non-null. The post response carries a single part.
 */
using PrivaNia.Communication.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrivaNia.Communication.Responses
{
    #region GetCharacterBodiesResponse
    [Serializable]
    public class GetCharacterBodiesResponse : Response, IGetItemsResponse
    {
        public List<CharacterBodyPart> character_bodies;

        #region Callback
        public List<IDatabaseObject> ResponseItems => character_bodies.OfType<IDatabaseObject>().ToList();
        #endregion
    }
    #endregion

    #region PostCharacterBodiesResponse
    [Serializable]
    public class PostCharacterBodiesResponse : Response
    {
        public CharacterBodyPart character_body;
    }
    #endregion
}
