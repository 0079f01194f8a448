/*
 * Contract for a fingerprint check that takes one action for success and one for failure.
 */
using System;

namespace CynoRen
{
    public interface IFingerprint
    {
        void FingerPrintChecking(Action successAction, Action failAction);
    }
}
