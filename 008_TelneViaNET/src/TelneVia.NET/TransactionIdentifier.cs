/*
 * Attaches a lazily created id, creation time and name to DbTransaction objects without changing
 * them. The metadata lives in a ConditionalWeakTable, so an entry lasts only as long as its
 * transaction is reachable. The Get methods create an entry on first use and fill their own field
 * only when it is still unset. TryGetId only reads.
 */
namespace TelneVia
{
    using System.Data.Common;
    using System.Runtime.CompilerServices;
    
    public static class TransactionIdentifier
    {
        private static readonly ConditionalWeakTable<DbTransaction, TransactionMetadata> _transactionIds = new ConditionalWeakTable<DbTransaction, TransactionMetadata>();

        public static System.Guid GetOrCreateId(System.Data.Common.DbTransaction transaction)
        {
            if (transaction == null)
            {
                throw new System.ArgumentNullException(nameof(transaction));
            }

            // The first call for a transaction also sets Created, unless an earlier call already
            // created the entry and set it.
            TransactionMetadata metadata = _transactionIds.GetOrCreateValue(transaction);
            if (metadata.Id == System.Guid.Empty)
            {
                metadata.Id = System.Guid.NewGuid();
                metadata.Created = System.DateTime.Now;
            }
            
            return metadata.Id;
        }

        public static string GetOrCreateName(System.Data.Common.DbTransaction transaction, string name = null)
        {
            if (transaction == null)
            {
                throw new System.ArgumentNullException(nameof(transaction));
            }

            TransactionMetadata metadata = _transactionIds.GetOrCreateValue(transaction);
            if (string.IsNullOrEmpty(metadata.Name))
            {
                // The name argument counts only on the first successful naming; later calls return
                // the stored name. Without it, the name is "TXN-" plus the first 8 characters of a
                // new GUID.
                metadata.Name = name ?? $"TXN-{System.Guid.NewGuid().ToString().Substring(0, 8)}";
            }
            
            return metadata.Name;
        }

        public static System.DateTime GetCreationTime(System.Data.Common.DbTransaction transaction)
        {
            if (transaction == null)
            {
                throw new System.ArgumentNullException(nameof(transaction));
            }

            TransactionMetadata metadata = _transactionIds.GetOrCreateValue(transaction);
            // MinValue means nothing has set the time yet, for example when only a name was
            // requested. The time is then stamped now, in local time.
            if (metadata.Created == System.DateTime.MinValue)
            {
                metadata.Created = System.DateTime.Now;
            }
            
            return metadata.Created;
        }

        public static bool TryGetId(System.Data.Common.DbTransaction transaction, out System.Guid id)
        {
            // No entry is created here. An entry made only by GetOrCreateName or GetCreationTime
            // still has an empty Id, so this returns false for it.
            if (transaction != null && _transactionIds.TryGetValue(transaction, out TransactionMetadata metadata))
            {
                id = metadata.Id;
                return id != System.Guid.Empty;
            }
            
            id = System.Guid.Empty;
            return false;
        }

        // Internal class to store transaction metadata
        private class TransactionMetadata
        {
            public System.Guid Id { get; set; }
            public System.DateTime Created { get; set; }
            public string Name { get; set; }
        }
    }
}
