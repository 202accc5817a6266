/*
 * Contract for menu entries that PlugCollector imports: name, image, order index, form type and
 * visibility.
 */
using System;

namespace SolvaLia.PlugFrame
{
    public interface IMenuPlug
    {
        string MenuName { get; }

        string MenuImage { get; }

        int Index { get; }

        Type FrmType { get; }

        bool IsShow { get; }
    }
}
