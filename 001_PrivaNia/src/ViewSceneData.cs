using System;
using PrivaNia.Presentation;

namespace PrivaNia
{
    /// <summary>
    /// Scene settings of one view. The view itself is found at run time once the scene has
    /// loaded, so it is not serialized.
    /// </summary>
    [Serializable]
    public struct ViewSceneData
    {
        public string sceneName;
        public bool showLoadingOnEnter;
        public bool isOverlay;

        [NonSerialized]
        public IView view;
    }
}
