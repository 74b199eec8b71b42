/*
 * Response carrying the story_characters list alongside success and message.
 */
using System;
using System.Collections.Generic;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetStoryCharactersResponse : Response
    {
        public List<Model.StoryCharacter> story_characters;
    }
}
