/*
 * Contract for signing in by login and password, finding a user by code, and saving and looking up
 * refresh tokens.
 */
using System.Threading.Tasks;
using JallaVan.Application.Models;

namespace JallaVan.Application.Contracts
{
    public interface IUsuarioRepository
    {
        Task<Usuario> AutenticacaoUsuario(string login, string senha);
        Task<Usuario> Get(string code);
        Task<RefreshToken> GetRefreshToken(string refreshToken);
        Task SaveRefreshToken(RefreshToken refreshToken);
    }
}
