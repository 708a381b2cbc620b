namespace GameManagerTestAppCore.Models
{
    using global::Prism.Mvvm;

    /// <summary>
    /// The selectable data.
    /// </summary>
    public class SelectableData<T> : BindableBase
    {
        /// <summary>
        /// Wraps a value with a bindable selection flag. Both raise change notification when set.
        /// </summary>
        private T data;

        private bool selected;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectableData{T}"/> class.
        /// </summary>
        public SelectableData(T data)
        {
            // Set directly, so construction raises no notification. Selected starts false.
            this.data = data;
        }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        public T Data { get => this.data; set => this.SetProperty(ref this.data, value); }

        /// <summary>
        /// Gets or sets a value indicating whether the item is selected.
        /// </summary>
        public bool Selected { get => this.selected; set => this.SetProperty(ref this.selected, value); }
    }
}
