/*
 * Declares translation in both directions between T1 and T2; both parameters are contravariant.
 */
namespace ElveRo.PG5.SourceCodeCreater
{
    interface ITranslator<in T1, in T2>
    {
        void TranslateTo(T1 translateFrom, T2 translateToFile);
        void TranslateFrom(T2 translateFrom, T1 translateTo);
    }
}
