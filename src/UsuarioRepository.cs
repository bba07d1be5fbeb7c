/*
 * Provides user and refresh-token access. Authentication runs a parameterized SQL query through
 * the static database inherited from DataWorker. User lookup and token storage use the injected
 * in-memory context. The base constructor runs first, so database is set before any method here
 * runs. Refresh tokens are kept one per username, and access to that collection is locked. The
 * async methods finish synchronously.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using JallaVan.Application.Contracts;
using JallaVan.Application.Models;
using JallaVan.Repository.Managers;
using Microsoft.Extensions.Configuration;

namespace JallaVan.Repository
{
    public class UsuarioRepository : DataWorker, IUsuarioRepository
    {
        private readonly InMemoryDatabaseContext _context;

        public UsuarioRepository(IConfiguration configuration, InMemoryDatabaseContext context) : base(configuration)
        {
            _context = context;
        }

        public async Task<Usuario> AutenticacaoUsuario(string login, string senha)
        {
            using (IDbConnection conn = database.CreateOpenConnection())
            {
                // {0} becomes the provider's ParameterPrefix, such as '@' giving UPPER(@login).
                // Login is compared case-insensitively and senha exactly. Only active users with
                // active profiles match, and exibirClientesGeral is turned into 'S' or 'N'.
                string sql = string.Format(@"
                                                SELECT usu.*, 
                                                       rep.nomeRazaoSocial nomeRepresentante, 
                                                       (CASE WHEN perusu.exibirClientesGeral = 1 THEN 'S' ELSE 'N' END) exibirClientesGeral 
                                                  FROM ADDUSUARIOS usu 
                    INNER JOIN ADDPERFISUSUARIOS perusu ON perusu.idPerfilUsuario = usu.idPerfilUsuario 
                    INNER JOIN ADDVWREPRESENTANTES rep ON rep.idRepresentante = usu.idRepresentante
                                                WHERE usu.ativo = 1 
                                                  AND perusu.ativo = 1 
                                                  AND UPPER(usu.login)  = UPPER({0}login)
                                                  AND usu.senha  = {0}senha ", database.ParameterPrefix);

                using (IDbCommand comm = database.CreateCommand(sql, conn))
                {
                    // Both inputs are trimmed, so " ana " matches the login ANA; a null login or
                    // senha throws before the query runs.
                    comm.Parameters.Add(database.CreateParameter("login", login.Trim()));
                    comm.Parameters.Add(database.CreateParameter("senha", senha.Trim()));

                    using (IDataReader reader = comm.ExecuteReader())
                    {
                        // Only the first matching row is used; with no row, execution falls
                        // through to return null.
                        if (reader.Read())
                        {
                            // Convert.ToString turns a DBNull column into an empty string rather
                            // than null.
                            Usuario user = new Usuario(
                                Convert.ToString(reader["idUsuario"]),
                                 Convert.ToString(reader["idRepresentante"]),
                                 Convert.ToString(reader["nomeRepresentante"]),
                                 Convert.ToString(reader["email"]),
                                 Convert.ToString(reader["idPerfilUsuario"]),
                                 Convert.ToString(reader["senha"]),
                                 Convert.ToString(reader["exibirClientesGeral"]));

                            await Task.CompletedTask;

                            return user;
                        }
                    }
                }
                // This is reached only when no row matched; on the return path the using block
                // disposes the connection.
                conn.Close();
            }
            await Task.CompletedTask;

            return null;
        }

        public async Task<Usuario> Get(string code)
        {
            // Matches on IdRepresentante rather than login and returns null when nothing matches.
            var user = _context.Users.FirstOrDefault(x => x.IdRepresentante.Equals(code));
            return await Task.FromResult(user);
        }

        public async Task<RefreshToken> GetRefreshToken(string refreshToken)
        {
            RefreshToken token;
            lock (_context.RefreshTokens)
            {
                token = _context.RefreshTokens.FirstOrDefault(x => x.Token.Equals(refreshToken));
            }

            return await Task.FromResult(token);
        }

        public async Task SaveRefreshToken(RefreshToken refreshToken)
        {
            lock (_context.RefreshTokens)
            {
                // The lookup, removal and add happen under one lock, so two concurrent saves for
                // the same username cannot both find no existing token and add duplicates.
                var existingToken = _context.RefreshTokens.FirstOrDefault(x => x.Username.Equals(refreshToken.Username));

                if (existingToken != null)
                {
                    _context.RefreshTokens.Remove(existingToken);
                }

                _context.RefreshTokens.Add(refreshToken);
            }

            await Task.CompletedTask;
        }
    }
}
