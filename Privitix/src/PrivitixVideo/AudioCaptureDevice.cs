/*
 * Carries one audio device's name, id and render flag; isFilled tells whether the object was built
 * from real values.
 */
namespace Garsatra.PrivitixVideo
{
    public  class AudioCaptureDevice
    {
        public bool isFilled { get; private set; }
        public bool isRender { get; private set; }
        public string name { get; private set; }
        public string id { get; private set; }

        /// <summary>
        /// The empty default has isFilled false and empty, non-null name and id.
        /// </summary>
        public AudioCaptureDevice()
        {
            isFilled = false;
            isRender = false;
            name = "";
            id = "";
        }
        public AudioCaptureDevice(bool a_isRender, string a_name, string an_id)
        {
            isFilled = true;
            isRender = a_isRender;
            name = a_name;
            id = an_id;
        }
        
    }
}
