/*
 * Signed-in user as AutenticacaoUsuario returns it. Every property is get-only and set once by the
 * constructor, so an instance put in the context cannot be changed afterwards.
 */
namespace JallaVan.Application.Models
{
    public class Usuario
    {
        public Usuario(string idUsuario, string idRepresentante, string nomeRepresentante, string email, string idPerfilUsuario, string senha, string exibirClientesGeral)
        {
            IdUsuario = idUsuario;
            IdRepresentante = idRepresentante;
            NomeRepresentante = nomeRepresentante;
            Email = email;
            IdPerfilUsuario = idPerfilUsuario;
            Senha = senha;
            ExibirClientesGeral = exibirClientesGeral;
        }

        public string IdUsuario { get; }
        public string IdRepresentante { get; }
        public string NomeRepresentante { get; }
        public string Email { get; }
        public string IdPerfilUsuario { get; }
        public string Senha { get; }
        /// <summary>
        /// Holds 'S' or 'N', the same form that AuthenticatedUser.ExibirClientesGeral takes.
        /// </summary>
        public string ExibirClientesGeral { get; }
    }
}
