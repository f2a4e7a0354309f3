using System.Collections.Generic;

namespace WelteRix.viewers
{
    /// <summary>
    /// The items of one voice that start at one instant of a measure, and that instant's onset
    /// in divisions from the measure start.
    /// </summary>
    public class MusicDataRepresentation
    {
        public List<object> MuisicData { get; set; }
        public decimal StartDuration { get; set; }
    }
}
