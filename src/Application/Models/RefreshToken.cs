/*
 * Refresh token value with the username it was issued for.
 */
namespace JallaVan.Application.Models
{
    public class RefreshToken
    {
        public string Token { get; set; }
        public string Username { get; set; }
    }
}
