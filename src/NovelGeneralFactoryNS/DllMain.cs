/*
 * Returns a new SalivaryAnalysisCore.NovelGFCreator, typed as the creator interface, on each call.
 */
namespace NovelGeneralFactoryNS
{
    public class DllMain
    {
        public NovelGeneralCreatorNS.INovelGeneralCreator CreateGFCreator()
        {
            return new SalivaryAnalysisCore.NovelGFCreator();
        }
    }
}
