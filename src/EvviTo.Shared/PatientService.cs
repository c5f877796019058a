/*
 * Keeps the account's current patient, refreshed on request from the API client.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using EvviTo.Shared.Services;

namespace EvviTo.Shared
{
    public class PatientService :IPatientService
    {
        private IEvviToApiClient apiClient;

        public Patient CurrentPatient { get; private set; }

        public bool IsCurrentPatientAvailable
        {
            get
            {
                return CurrentPatient != null;
            }
        }

        public PatientService(IEvviToApiClient apiClient)
        {
            this.apiClient = apiClient;
        }

        public IObservable<Unit> RefreshPatients()
        {
           // Do records the patients as each list arrives. Then every list maps to a single Unit,
           // so subscribers learn only that the refresh finished.
           return apiClient.GetPatientsForAccount()
                .Do(ConfigurePatients)
                    .SelectMany(patients => Observable.Return(new Unit()));
        }

        private void ConfigurePatients(List<Patient> patientsForAccount)
        {
            // An empty list leaves CurrentPatient as it was; otherwise the first patient becomes
            // current.
            if (patientsForAccount.Count > 0)
            {
                CurrentPatient = patientsForAccount[0];
            }
        }
    }
}
