namespace TelsaTo
{
    /// <summary>
    /// A list entry that shows its Text and carries an id.
    /// </summary>
    public class ComboboxItem
    {
        public string Text { get; set; }
        public int Value { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
