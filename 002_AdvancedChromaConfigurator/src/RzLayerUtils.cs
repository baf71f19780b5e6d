/*
 * Lists every value of the RzLayerTypes enum through a small generic helper that turns
 * Enum.GetValues into a typed sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtelin.ChromaCoreManager.Common;

namespace AdvancedChromaConfigurator {
    public static class RzLayerUtils {
        public static IEnumerable<RzLayerTypes> GetLayerTypes() {
            return RzEnumUtil.GetValues<RzLayerTypes>();
        }
    }

    internal static class RzEnumUtil {
        public static IEnumerable<T> GetValues<T>() {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }
    }
}
