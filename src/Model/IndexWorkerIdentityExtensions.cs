/*
 * Interns worker identities: for a given board and group Id, Convert returns the same
 * IndexWorkerIdentity instance every time and creates it on the first request. The pool is static
 * and shared by all callers, a lock serializes lookups, and entries are never removed.
 */
using System;
using System.Collections.Generic;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;

namespace DalnoTia.Modules.Quote.Model
{
    public static class IndexWorkerIdentityExtensions
    {
        public static IndexWorkerIdentity Convert(QuotesType type, QuotesIndexSettingGroup group)
        {
            return identityPool.Get(type, group.Id);
        }

        static readonly IdentityPool identityPool = new IdentityPool();

        class IdentityPool
        {
            /// <summary>
            /// Scans linearly under the lock, so two threads asking for the same new pair cannot
            /// both create it. A null board throws before the lock is taken.
            /// </summary>
            public IndexWorkerIdentity Get(QuotesType type, Guid guid)
            {
                if (type == null)
                    throw new ArgumentNullException(nameof(type));

                lock (syncRoot)
                {
                    foreach (var identity in identities)
                    {
                        if (identity.Equals(type, guid))
                        {
                            return identity;
                        }
                    }
                    IndexWorkerIdentity result = new IndexWorkerIdentity(type, guid);
                    identities.Add(result);
                    return result;
                }
            }

            readonly object syncRoot = new object();
            readonly List<IndexWorkerIdentity> identities = new List<IndexWorkerIdentity>();
        }
    }

}
