/*
 * Holds one row of a ranking table: a candidate with its two coordinates, its distance and its
 * rank.
 */
using System.Runtime.CompilerServices;


namespace Itfdm
{
    public class TabViewItem
    {
        public int Rank { get; private set; }

        public string Alternative { get; private set; }

        public double Opportunity { get; private set; }

        public double Threat { get; private set; }

        public double Euclidean_Distance { get; private set; }

        public TabViewItem(string alt, double opp, double t, double dis, int r)
        {
            this.Alternative = alt;
            this.Opportunity = opp;
            this.Threat = t;
            this.Euclidean_Distance = dis;
            this.Rank = r;
        }

        /// <summary>
        /// The rank is the only value that can change after construction.
        /// </summary>
        public void SetRank(int r)
        {
            this.Rank = r;
        }

    }
}
