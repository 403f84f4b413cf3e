/*
 * Declares recording control: start into a file and folder, stop, play and save.
 */
namespace CyvaZa.util
{
    public interface IAudioRecorder
    {
        void StartRecording(string fileName, string folder);
        void StopRecording();
        void PlayRecording();
        void SaveRecording();
    }
}
