/*
 * Holds character faces, stored as CharacterBodyPart. The list response exposes them as
 * IDatabaseObject items through ResponseItems, which builds a new list from character_faces on
 * each read, so that field must be non-null. The post response carries a single face.
 */
using PrivaNia.Communication.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrivaNia.Communication.Responses
{
    #region GetCharacterFacesResponse
    [Serializable]
    public class GetCharacterFacesResponse : Response, IGetItemsResponse
    {
        public List<CharacterBodyPart> character_faces;

        #region Callback
        public List<IDatabaseObject> ResponseItems => character_faces.OfType<IDatabaseObject>().ToList();
        #endregion
    }
    #endregion

    #region PostCharacterFacesResponse
    [Serializable]
    public class PostCharacterFacesResponse : Response
    {
        public CharacterBodyPart character_face;
    }
    #endregion
}
