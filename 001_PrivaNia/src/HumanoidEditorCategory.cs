namespace PrivaNia
{
    /// <summary>
    /// The humanoid editor's categories, in the order of the category buttons and of the set-ups
    /// per category. COUNT also stands for no category selected.
    /// </summary>
    public enum HumanoidEditorCategory
    {
        Skin,
        Face,
        Head,
        Body,
        Expression,

        COUNT
    }
}
