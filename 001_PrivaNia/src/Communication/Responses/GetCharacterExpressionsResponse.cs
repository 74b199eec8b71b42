/*
 * Holds character expressions, stored as CharacterBodyPart. The list response exposes them as
 * IDatabaseObject items through ResponseItems, which builds a new list from character_expressions
 * on each read, so that field must be non-null. The post response carries a single expression.
 */
using PrivaNia.Communication.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrivaNia.Communication.Responses
{
    #region GetCharacterExpressionsResponse
    [Serializable]
    public class GetCharacterExpressionsResponse : Response, IGetItemsResponse
    {
        public List<CharacterBodyPart> character_expressions;

        #region Callback
        public List<IDatabaseObject> ResponseItems => character_expressions.OfType<IDatabaseObject>().ToList();
        #endregion
    }
    #endregion

    #region PostCharacterExpressionsResponse
    [Serializable]
    public class PostCharacterExpressionsResponse : Response
    {
        public CharacterBodyPart character_expression;
    }
    #endregion
}
