/*
 * Puts reading a whole file at a path into a single string behind one method, so code holding an
 * IFileReader can be handed any implementation.
 */
namespace GALSAREN.StatisticTypes
{
    public interface IFileReader
    {
        string ReadAllText(string path);
    }
}
