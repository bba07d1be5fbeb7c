/*
 * Signs in with the login and password given on the command line, then prints the customers, their
 * addresses and the receivables that user may see. Settings come from appsettings.json. The
 * signed-in Usuario is added to the same in-memory context the UsuarioRepository was built with.
 * Its ids and flag are copied into an AuthenticatedUser that scopes the ClienteRepository. Exit
 * code 2 means the wrong number of arguments, 1 a refused login and 0 success.
 */
using System;
using System.Threading.Tasks;
using JallaVan.Application.Core;
using JallaVan.Application.Models;
using Microsoft.Extensions.Configuration;

namespace JallaVan.Repository.Example
{
    /// <summary>
    /// Uses the repositories as the application does: signs a user in, keeps it in the context and
    /// prints the customers, addresses and receivables that the user may see.
    /// </summary>
    public class Program
    {
        public static async Task<int> Main(string[] args)
        {
            // Exactly two arguments are taken, login then password; any other count prints the
            // usage line and exits with 2.
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: LOGIN PASSWORD");
                return 2;
            }

            // The file is read from the application's base directory, so the working directory
            // does not matter, and it is not optional, so Build throws when it is missing.
            IConfiguration configuration = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json")
                .Build();
            InMemoryDatabaseContext context = new InMemoryDatabaseContext();

            Usuario usuario = await new UsuarioRepository(configuration, context).AutenticacaoUsuario(args[0], args[1]);
            if (usuario == null)
            {
                Console.WriteLine($"Login refused for {args[0]}.");
                return 1;
            }
            context.Users.Add(usuario);
            Console.WriteLine($"Signed in as {usuario.IdUsuario} of representative {usuario.IdRepresentante} {usuario.NomeRepresentante}");

            AuthenticatedUser user = new AuthenticatedUser
            {
                IdUsuario = usuario.IdUsuario,
                IdRepresentante = usuario.IdRepresentante,
                ExibirClientesGeral = usuario.ExibirClientesGeral
            };
            ClienteRepository clientes = new ClienteRepository(configuration, user);

            foreach (Cliente cliente in await clientes.GetCliente(DateTime.MinValue, null, null))
            {
                Console.WriteLine($"Customer {cliente.IdCliente} {cliente.NomeRazaoSocial} ({cliente.CpfCnpj}), representative {cliente.IdRepresentante}");
                foreach (ClienteEndereco endereco in cliente.ClienteEnderecos)
                {
                    Console.WriteLine($"  Address {endereco.IdEndereco}: {endereco.Logradouro}, {endereco.Numero} - {endereco.BairroDistrito}, CEP {endereco.Cep}");
                }
            }
            foreach (Titulo titulo in await clientes.GetTitulo(DateTime.MinValue, null, null))
            {
                Console.WriteLine($"Receivable {titulo.IdTitulo} of {titulo.IdCliente}: {titulo.Documento}/{titulo.Parcela}, due {titulo.DataVencimento:yyyy-MM-dd}, balance {titulo.ValorSaldo}");
            }

            return 0;
        }
    }
}
