/*
 * Factory plug-in that advertises one creatable class name and builds a new
 * SalivaryAnalysisCoreActivity only for exactly that name, returning null for any other; the
 * GFClassList setter discards assigned values.
 */
using NovelGeneralCreatorNS;
using System;

namespace SalivaryAnalysisCore
{
    public class NovelGFCreator : INovelGeneralCreator
    {
        string[] m_supportedNames = new string[] { 
            "SalivaryAnalysisCoreActivity"
        };

        public string[] GFClassList
        {
            get
            {
                return m_supportedNames;
            }
            set
            {
            }
        }

        public Object CreateObject(string strClassName)
        {
            if ("SalivaryAnalysisCoreActivity" == strClassName)
            {
                return new SalivaryAnalysisCoreActivity();
            }

            return null;
        }
    }
}
