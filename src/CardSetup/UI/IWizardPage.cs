namespace CardSetup.UI
{
    /// <summary>
    /// A wizard page; MasterForm shows Title and Description in its header.
    /// </summary>
    public interface IWizardPage
    {
        string Title { get; }

        string Description { get; }
    }
}
