using JallaVan.Application.Models;
using System.Collections.Generic;

namespace JallaVan.Repository
{
    /// <summary>
    /// One shared holder of all in-memory data, nothing persisted. UsuarioRepository locks
    /// RefreshTokens while it reads or changes it.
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
