namespace Itfdm
{
    public class CoordBoxItem
    {
        public string Alternative { get; private set; }

        public bool Shown { get; set; }

        /// <summary>
        /// Every alternative starts shown; the user unticks it in the options grid to hide it.
        /// </summary>
        public CoordBoxItem(string alt)
        {
            this.Alternative = alt;
            this.Shown = true;
        }

    }
}
