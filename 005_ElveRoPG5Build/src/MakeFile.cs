/*
 * Defines an empty class whose constructor does nothing and which holds no state.
 */
namespace ElveRo.PG5.Build
{
    public class MakeFile
    {
        public MakeFile()
        {
        }
    }
}
