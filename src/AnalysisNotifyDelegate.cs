/*
 * Declares the callback that hands analyzer results together with the plug-in.
 */
using Chameleon.DataObjects;

namespace Chameleon
{
    public delegate void AnalysisNotifyDelegate(AnalyzerResults analysis, ChameleonPlugIn plugin);
}
