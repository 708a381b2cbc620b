namespace GameManagerTestAppCore.ViewModels
{
    /// <summary>
    /// A labelled value that the input windows let the user enter.
    /// </summary>
    public interface IInputViewModel
    {
        string DisplayName { get; set; }
    }
}
