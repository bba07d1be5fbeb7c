namespace JallaVan.Application.Core
{
    /// <summary>
    /// The signed-in user whose scope a ClienteRepository reads and writes in.
    /// </summary>
    public class AuthenticatedUser
    {
        public string IdUsuario { get; set; }
        public string IdRepresentante { get; set; }

        /// <summary>
        /// 'S' when the user sees all customers, 'N' when only its representative's.
        /// </summary>
        public string ExibirClientesGeral { get; set; }
    }
}
