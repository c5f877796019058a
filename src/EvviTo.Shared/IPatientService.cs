/*
 * The current patient, whether one is available, and an observable refresh of patients.
 */
using System;
using System.Reactive;

namespace EvviTo.Shared
{
    public interface IPatientService
    {
        Patient CurrentPatient { get; }
        bool IsCurrentPatientAvailable { get; }
        IObservable<Unit> RefreshPatients();
    }
}
