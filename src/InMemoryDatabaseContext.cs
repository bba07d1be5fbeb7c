using JallaVan.Application.Models;
using System.Collections.Generic;

namespace JallaVan.Repository
{
    /// <summary>
    /// One shared holder of all in-memory data; no locking, nothing persisted.
    /// </summary>
    public class InMemoryDatabaseContext
    {
        /// <summary>
        /// Duplicates collapse only by Usuario's own equality.
        /// </summary>
        public ISet<Usuario> Users { get; }
            = new HashSet<Usuario>();

        public ISet<RefreshToken> RefreshTokens { get;  } = new HashSet<RefreshToken>();        
    }
}
