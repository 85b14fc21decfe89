#define INCLUDE_OBSOLETE

using System;

namespace QUAVIRA.Cad.Drawing;

public enum IndexedColorHandling {
    BehaveLikeAutocad = 0,
    #if INCLUDE_OBSOLETE
    [Obsolete]
    BehaveLikeClassicCadlibWithoutBackgroundCorrection = 1,
    [Obsolete]
    BehaveLikeClassicCadlibWithBackgroundCorrection = 2,
    #endif
}
