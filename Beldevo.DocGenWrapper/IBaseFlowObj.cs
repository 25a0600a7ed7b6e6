/*
 * Contract for flow objects that report an integer type code.
 */
using System;

namespace Beldevo.DocGenWrapper
{
    public interface IBaseFlowObj
    {
        int Type { get; }
    }
}
