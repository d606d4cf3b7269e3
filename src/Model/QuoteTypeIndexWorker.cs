/*
 * Mutable state for one index computation job: its identity, the group settings it runs with, its
 * status, a cancel flag and a run count.
 */
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;

namespace DalnoTia.Modules.Quote.Model
{
    public class QuoteTypeIndexWorker
    {
        public IndexWorkerIdentity WorkerIdentity { get; set; }

        public bool IsCancel { get; set; }

        public EWorkerStatus Status { get; set; }

        public uint RunTimes { get; set; }

        public QuotesIndexSettingGroup IndexSettingGroup { get; set; }
    }

}
