/*
 * Three read-only switch strings, each written with a leading dash, so they only match arguments
 * written with one.
 */
using System;

namespace Ixtelin.DataTracking.Common.Utils
{
    public static class CommandParameterDefinitions
    {
        public static readonly String _SYNC_ONGOING = "-sync_ongoing";
        public static readonly String _SYNC_COMPLETED = "-sync_completed";
        public static readonly String _SKIPDATALOADING = "-skipdataloading";
    }
}
