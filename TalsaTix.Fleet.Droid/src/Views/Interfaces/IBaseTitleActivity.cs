namespace TalsaTix.Fleet.Droid.Views.Interfaces
{
    /// <summary>
    /// An activity that shows its own view model's page title and app bar buttons in its toolbar,
    /// rather than those of a hosted fragment.
    /// </summary>
    public interface IBaseTitleActivity : IBaseActivity
    {
    }
}
