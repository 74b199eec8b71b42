namespace PrivaNia
{
    /// <summary>
    /// One value per navigable view; NONE stands for no view and has no scene data.
    /// </summary>
    public enum ViewKind
    {
        NONE,

        Login,
        Navigation,
        StoryStarter,
        StoryNamer,
        AddCharacter,
        CharacterEditor,
        CharacterSheets,
        ScenarioCatalog,
        ImmersiveStage,
        ElementCatalog,
        MusicCatalog,
        ActivityFullDetails,
        Achievements,
        Help,
        StageSummary,
        StorySummary,
        StoryChanges,
        StoryEnd,
        StoryPublish,
        ExportTool
    }
}
