/*
 * Response carrying the created StoryCharacter in story_character.
 */
using System;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class PostStoryCharacterResponse : Response
    {
        public Model.StoryCharacter story_character;
    }
}
