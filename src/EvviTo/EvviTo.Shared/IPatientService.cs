using System;
using System.Reactive;

namespace EvviTo.Shared.Services
{
    public interface IPatientService
    {
        Patient CurrentPatient { get; }
        bool IsCurrentPatientAvailable { get; }
        IObservable<Unit> RefreshPatients();
    }
}
