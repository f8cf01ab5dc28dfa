/*
 * Holds a progress value together with the value it had before.
 */
namespace GalneNix.Models
{
    public class MultiProgress
    {
        public double PreviousProgress { get; set; }
        public double Progress { get; set; }
    }
}
