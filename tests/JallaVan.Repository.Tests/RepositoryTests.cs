/*
 * Exercises UsuarioRepository and ClienteRepository against the PostgreSQL database reached
 * through StandIn settings. Before every test the constructor empties all tables and inserts the
 * same fixture: representatives R1 and R2, users in active and inactive profiles, four customers
 * split among representatives, orders that make C2 visible to R1, addresses, receivables and one
 * device-saved customer row. Each test builds its repositories from StandIn.Config, and Ids sorts
 * results so the assertions do not depend on row order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JallaVan.Application.Core;
using JallaVan.Application.Models;
using Xunit;

namespace JallaVan.Repository.Tests
{
    /// <summary>
    /// Each job of the two repositories, made from settings that name the PostgreSQL stand-in.
    /// </summary>
    [Collection("DataWorker")]
    public class RepositoryTests
    {
        /// <summary>
        /// Every fixture timestamp derives from this fixed instant, so the sync-date filters can be
        /// tested a second apart.
        /// </summary>
        static readonly DateTime T0 = new DateTime(2026, 1, 10, 10, 0, 0);

        public RepositoryTests()
        {
            // Truncating first means each test sees only the rows below, whatever earlier tests
            // wrote.
            StandIn.Query("TRUNCATE ADDVWREPRESENTANTES, ADDPERFISUSUARIOS, ADDUSUARIOS, ADDVWCLIENTES, ADDVWPEDIDOS, ADDVWCLIENTESXENDERECOS, ADDVWTITULOS, ADDCLIENTES, ADDCLIENTESXENDERECOS");
            StandIn.Insert("ADDVWREPRESENTANTES", new { idRepresentante = "R1", nomeRazaoSocial = "Rep Um" });
            StandIn.Insert("ADDVWREPRESENTANTES", new { idRepresentante = "R2", nomeRazaoSocial = "Rep Dois" });
            // Profile flags: PN shows only the user's own representative's customers, PS shows all
            // of them, and POFF is an inactive profile.
            StandIn.Insert("ADDPERFISUSUARIOS", new { idPerfilUsuario = "PN", exibirClientesGeral = 0, ativo = 1 });
            StandIn.Insert("ADDPERFISUSUARIOS", new { idPerfilUsuario = "PS", exibirClientesGeral = 1, ativo = 1 });
            StandIn.Insert("ADDPERFISUSUARIOS", new { idPerfilUsuario = "POFF", exibirClientesGeral = 1, ativo = 0 });
            // U3 is itself inactive and U4 sits in the inactive profile, so both must be refused
            // at sign-in.
            Usuario("U1", "R1", "PN", "ana", "Segredo", 1);
            Usuario("U2", "R2", "PS", "bia", "Senha2", 1);
            Usuario("U3", "R1", "PN", "caio", "Senha3", 0);
            Usuario("U4", "R1", "POFF", "duda", "Senha4", 1);

            // C2 and C4 belong to other representatives; only C2 has an order of R1's.
            Cliente("C1", "R1", "111", T0);
            Cliente("C2", "R2", "222", T0.AddSeconds(1));
            Cliente("C3", "R2", "333", T0);
            Cliente("C4", "R3", "444", T0);
            StandIn.Insert("ADDVWPEDIDOS", new { idCliente = "C2", idRepresentante = "R1" });
            StandIn.Insert("ADDVWPEDIDOS", new { idCliente = "C4", idRepresentante = "R2" });
            Endereco("E1", "C1");
            Endereco("E2", "C2");
            Endereco("E3", "C3");
            StandIn.Insert("ADDCLIENTES", new { idUsuario = "U1", guidCliente = "G-C1", idCliente = "C1" });
            Titulo("T1", "C1");
            Titulo("T2", "C2");
        }

        /// <summary>
        /// The email is built from the login, so each user gets a distinct one.
        /// </summary>
        static void Usuario(string id, string representante, string perfil, string login, string senha, int ativo)
        {
            StandIn.Insert("ADDUSUARIOS", new { idUsuario = id, idRepresentante = representante, idPerfilUsuario = perfil, login, senha, email = login + "@example.com", ativo });
        }

        static void Cliente(string id, string representante, string cpfCnpj, DateTime alteracao)
        {
            // Only dataAlteracao varies between customers. C2 is one second after T0, so a sync
            // from T0 returns it alone.
            StandIn.Insert("ADDVWCLIENTES", new { idCliente = id, nomeRazaoSocial = "Cliente " + id, ativo = 1, cpfCnpj, idRepresentante = representante, nivelPagamento = 1, calcularIPI = 0, calcularST = 0, limiteCredito = 100m, dataInclusao = T0, dataAlteracao = alteracao });
        }

        static void Endereco(string id, string cliente)
        {
            StandIn.Insert("ADDVWCLIENTESXENDERECOS", new { idEndereco = id, idCliente = cliente, ativo = 1, principal = 1, ordenacao = 1, cep = 1000000, logradouro = "Rua " + id, dataInclusao = T0, dataAlteracao = T0 });
        }

        static void Titulo(string id, string cliente)
        {
            StandIn.Insert("ADDVWTITULOS", new { idTitulo = id, idCliente = cliente, dataEmissao = T0, dataVencimento = T0, valorSaldo = 10m, dataInclusao = T0, dataAlteracao = T0 });
        }

        /// <summary>
        /// Always signs in as U1 of R1, so only the flag decides the scope.
        /// </summary>
        static ClienteRepository ClienteRepository(string exibirClientesGeral)
        {
            return new ClienteRepository(StandIn.Config, new AuthenticatedUser { IdUsuario = "U1", IdRepresentante = "R1", ExibirClientesGeral = exibirClientesGeral });
        }

        static string[] Ids<T>(IEnumerable<T> items, Func<T, string> id)
        {
            return items.Select(id).OrderBy(x => x).ToArray();
        }

        [Fact]
        public async Task AutenticacaoUsuarioSignsInActiveUsersOfActiveProfilesOnly()
        {
            var repository = new UsuarioRepository(StandIn.Config, new InMemoryDatabaseContext());

            // The login is padded and upper-cased and the password is padded, yet ana signs in, so
            // the test expects both values trimmed and the login compared without regard to case.
            Usuario ana = await repository.AutenticacaoUsuario("  ANA ", " Segredo ");

            // NomeRepresentante comes from R1's row, and profile flag 0 comes back as 'N'; on the
            // next line flag 1 comes back as 'S'.
            Assert.Equal(("U1", "R1", "Rep Um", "N"), (ana.IdUsuario, ana.IdRepresentante, ana.NomeRepresentante, ana.ExibirClientesGeral));
            Assert.Equal("S", (await repository.AutenticacaoUsuario("bia", "Senha2")).ExibirClientesGeral);
            Assert.Null(await repository.AutenticacaoUsuario("ana", "errada"));
            // The password compare keeps case, so a lowercase segredo is refused.
            Assert.Null(await repository.AutenticacaoUsuario("ana", "segredo"));
            Assert.Null(await repository.AutenticacaoUsuario("caio", "Senha3"));
            Assert.Null(await repository.AutenticacaoUsuario("duda", "Senha4"));
        }

        [Fact]
        public async Task GetFindsASignedInUserByItsRepresentative()
        {
            var context = new InMemoryDatabaseContext();
            var usuario = new Usuario("U1", "R1", "Rep Um", "ana@example.com", "PN", "Segredo", "N");
            context.Users.Add(usuario);
            var repository = new UsuarioRepository(StandIn.Config, context);

            // Get looks up a user by representative id among the users already in the context and
            // returns that same instance; R2 has no signed-in user.
            Assert.Same(usuario, await repository.Get("R1"));
            Assert.Null(await repository.Get("R2"));
        }

        [Fact]
        public async Task ANewRefreshTokenReplacesTheUsersOldOne()
        {
            var context = new InMemoryDatabaseContext();
            var repository = new UsuarioRepository(StandIn.Config, context);
            var second = new RefreshToken { Token = "t2", Username = "ana" };

            // Saving t2 for ana must drop t1, while bia's token stays beside it.
            await repository.SaveRefreshToken(new RefreshToken { Token = "t1", Username = "ana" });
            await repository.SaveRefreshToken(second);
            await repository.SaveRefreshToken(new RefreshToken { Token = "t3", Username = "bia" });

            Assert.Null(await repository.GetRefreshToken("t1"));
            Assert.Same(second, await repository.GetRefreshToken("t2"));
            Assert.Equal("bia", (await repository.GetRefreshToken("t3")).Username);

            // Requests save tokens at the same time through the one shared context.
            await Task.WhenAll(Enumerable.Range(0, 4).Select(n => Task.Factory.StartNew(() =>
            {
                // Four long-running threads each save 50000 tokens spread over the usernames u0 to
                // u9, blocking on each save.
                for (int i = 0; i < 50000; i++) { repository.SaveRefreshToken(new RefreshToken { Token = n + "-" + i, Username = "u" + i % 10 }).Wait(); }
            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default)));
            // One token per username survives: ana and bia plus the ten u-names give 2 + 10 = 12,
            // with no duplicates from the concurrent saves.
            Assert.Equal(12, context.RefreshTokens.Count);
            Assert.Equal(12, context.RefreshTokens.Select(t => t.Username).Distinct().Count());
        }

        [Fact]
        public async Task GetClienteGivesTheCustomersTheUserMaySee()
        {
            var repository = ClienteRepository("N");
            // Another user's device saved C1 too, under its own guid.
            StandIn.Insert("ADDCLIENTES", new { idUsuario = "U2", guidCliente = "G-C1-U2", idCliente = "C1" });

            // With flag N, U1 of R1 sees C1 as its own and C2 through R1's order. C3 (R2, no
            // order) and C4 (ordered by R2, not R1) stay hidden.
            List<Cliente> clientes = await repository.GetCliente(DateTime.MinValue, null, null);

            Assert.Equal(new[] { "C1", "C2" }, Ids(clientes, c => c.IdCliente));
            // C1 takes the guid that U1's device saved, not U2's. C2 has no saved row, so its guid
            // falls back to its id.
            Assert.Equal(new[] { "G-C1", "C2" }, clientes.OrderBy(c => c.IdCliente).Select(c => c.GuidCliente));
            Assert.Equal(new[] { "E1" }, Ids(clientes.Single(c => c.IdCliente == "C1").ClienteEnderecos, e => e.IdEndereco));
            Assert.Equal(new[] { "C1", "C2", "C3", "C4" }, Ids(await ClienteRepository("S").GetCliente(DateTime.MinValue, null, null), c => c.IdCliente));
            // A cpfCnpj lookup finds C3 even under flag N, although the list without that filter
            // hides it.
            Assert.Equal(new[] { "C3" }, Ids(await repository.GetCliente(DateTime.MinValue, null, "333"), c => c.IdCliente));
            // A sync from T0 leaves out rows changed exactly at T0 and keeps C2, which changed one
            // second later.
            Assert.Equal(new[] { "C2" }, Ids(await repository.GetCliente(T0, null, null), c => c.IdCliente));
        }

        [Fact]
        public async Task GetClienteEnderecoGivesTheAddressesOfCustomersTheUserMaySee()
        {
            var repository = ClienteRepository("N");
            // Two users' devices saved address E1.
            StandIn.Insert("ADDCLIENTESXENDERECOS", new { idUsuario = "U1", guidEndereco = "G-E1", idEndereco = "E1", guidCliente = "G-C1" });
            StandIn.Insert("ADDCLIENTESXENDERECOS", new { idUsuario = "U2", guidEndereco = "G-E1-U2", idEndereco = "E1", guidCliente = "G-C1-U2" });

            // E1 appears once although two users saved it, and E3 is hidden because C3 is hidden.
            Assert.Equal(new[] { "E1", "E2" }, Ids(await repository.GetClienteEndereco(DateTime.MinValue, null, null), e => e.IdEndereco));
            Assert.Equal(new[] { "E2" }, Ids(await repository.GetClienteEndereco(DateTime.MinValue, "C2", null), e => e.IdEndereco));
            Assert.Equal(new[] { "E1" }, Ids(await repository.GetClienteEndereco(DateTime.MinValue, null, "E1"), e => e.IdEndereco));
            // Asking for a hidden customer's addresses gives an empty list, not an error.
            Assert.Empty(await repository.GetClienteEndereco(DateTime.MinValue, "C3", null));
            Assert.Equal(new[] { "E1", "E2", "E3" }, Ids(await ClienteRepository("S").GetClienteEndereco(DateTime.MinValue, null, null), e => e.IdEndereco));
        }

        [Fact]
        public async Task GetTituloGivesOnlyTheOwnRepresentativesCustomersReceivables()
        {
            // Unlike GetCliente, GetTitulo keeps C2's receivable T2 hidden under flag N, because
            // R1's order does not extend to receivables.
            Assert.Equal(new[] { "T1" }, Ids(await ClienteRepository("N").GetTitulo(DateTime.MinValue, null, null), t => t.IdTitulo));
            Assert.Equal(new[] { "T1", "T2" }, Ids(await ClienteRepository("S").GetTitulo(DateTime.MinValue, null, null), t => t.IdTitulo));
        }

        /// <summary>
        /// Builds a customer as a device would send it: no IdCliente or CpfCnpj, its own
        /// representative R9, one address linked by guid, and a change time that includes hours and
        /// seconds.
        /// </summary>
        static Cliente NewCliente(string guid)
        {
            return new Cliente
            {
                GuidCliente = guid,
                NomeRazaoSocial = "Novo",
                Celular = "1111",
                IdRepresentante = "R9",
                DataInclusao = T0,
                DataAlteracao = T0.AddHours(5).AddSeconds(7),
                ClienteEnderecos = new List<ClienteEndereco>
                {
                    new ClienteEndereco { GuidEndereco = guid + "-E", GuidCliente = guid, Cep = 2000000, DataInclusao = T0, DataAlteracao = T0 }
                }
            };
        }

        [Fact]
        public async Task InsertUpdateClienteStoresTheBatchForTheUserOrNothing()
        {
            var repository = ClienteRepository("N");
            Cliente novo = NewCliente("G-NEW");

            await repository.InsertUpdateCliente(new List<Cliente> { novo });

            var guid = new { guid = "G-NEW" };
            var row = StandIn.Query("SELECT * FROM ADDCLIENTES WHERE guidCliente = @guid", guid).Single();
            // The stored row carries the signed-in user and its representative R1 instead of R9, a
            // single space for the missing CpfCnpj, sincronizado N, and the exact change time
            // including seconds.
            Assert.Equal(("U1", "R1", " ", "N", novo.DataAlteracao), (row["idusuario"], row["idrepresentante"], row["cpfcnpj"], row["sincronizado"], row["dataalteracao"]));
            // The address is stored under the same user.
            Assert.Equal("U1", StandIn.Query("SELECT idUsuario FROM ADDCLIENTESXENDERECOS WHERE guidEndereco = @guid", new { guid = "G-NEW-E" }).Single()["idusuario"]);

            // Everything is marked as synchronized, so the next save must reset the flag.
            StandIn.Query("UPDATE ADDCLIENTES SET sincronizado = @sincronizado", new { sincronizado = "S" });
            novo.NomeRazaoSocial = "Outro";
            novo.Celular = "2222";
            novo.DataAlteracao = novo.DataAlteracao.AddDays(1);
            await repository.InsertUpdateCliente(new List<Cliente> { novo });

            row = StandIn.Query("SELECT * FROM ADDCLIENTES WHERE guidCliente = @guid", guid).Single();
            // Saving the same guid again updates the row. The phone and the change time take the
            // new values and sincronizado returns to N, while the name keeps its first value.
            Assert.Equal(("Novo", "2222", "N", novo.DataAlteracao), (row["nomerazaosocial"], row["celular"], row["sincronizado"], row["dataalteracao"]));

            // A batch whose second customer has no guid throws, and the valid first customer is
            // not stored either, so a batch is saved whole or not at all.
            await Assert.ThrowsAsync<NullReferenceException>(() => repository.InsertUpdateCliente(new List<Cliente> { NewCliente("G-OK"), NewCliente(null) }));
            Assert.Empty(StandIn.Query("SELECT * FROM ADDCLIENTES WHERE guidCliente = @guid", new { guid = "G-OK" }));
        }
    }
}
