/*
 * Contract for joining a conference asynchronously from ConferenceArgs and for handling a call
 * ended by the user.
 */
using System.Threading.Tasks;

namespace Telecare.VideoCall
{
    public interface IVideoCallComponent
    {
        object BackgroundCallActivityContext { get; set; }

        bool IsOnlyAudioStreamInAudioCall { get; set; }

        Task<JoinConferenceResult> JoinConferenceAsync(ConferenceArgs joinArgs);
        void ProcessEndCallByUser();
    }
}
