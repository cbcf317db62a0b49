/*
 * Interface language dictionaries available: English and Russian, numbered zero and one.
 */
namespace Garsatra.Language
{
    public enum Dictionaries
    {
        English, Russian
    }
}
