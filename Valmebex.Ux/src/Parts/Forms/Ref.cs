namespace Valmebex.Ux.Parts.Forms
{
    /// <summary>
    /// A value filled in by other code (e.g. a background task); WasModified tells whether it
    /// was ever set.
    /// </summary>
    public class Ref<T>
    {
        private T _value;

        public T Value
        {
            get { return _value; }
            set
            {
                _value = value;
                WasModified = true;
            }
        }

        public bool WasModified { get; private set; }
    }
}
