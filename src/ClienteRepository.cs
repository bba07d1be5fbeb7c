/*
 * Reads clients, their addresses and their titles from Oracle views, and writes client and address
 * changes back into per-user tables, using the connection, command and parameter helpers inherited
 * from DataWorker. The constructor copies three values from the authenticated user. The read
 * queries use two of them: when the user has a representative id and the display flag is "N",
 * results are narrowed to that representative. GetCliente fills each client's address list by
 * calling GetClienteEndereco once per returned row. InsertUpdateCliente upserts each client and
 * then that client's addresses inside one transaction, and marks every written row with
 * sincronizado = 'N'.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using JallaVan.Application.Models;
using JallaVan.Application.Core;
using JallaVan.Repository.Managers;
using JallaVan.Application.Contracts;
using Oracle.ManagedDataAccess.Client;
using Microsoft.Extensions.Configuration;

namespace JallaVan.Repository
{
    /// <summary>
    /// Repository bound to one authenticated user. The user's values are fixed at construction, so
    /// every query and write made through an instance is scoped to that same user and
    /// representative.
    /// </summary>
    public class ClienteRepository : DataWorker, IClienteRepository
    {
        #region Fields

        /// <summary>
        /// User id written into the idUsuario key column of every upserted client and address row.
        /// The MERGE statements match existing rows on this value together with a guid.
        /// </summary>
        readonly string idUsuario;
        /// <summary>
        /// Representative id used to narrow reads when exibirClientesGeral is "N".
        /// InsertUpdateCliente also stores it as the client's representative, and calls Trim on it
        /// there, so a null value makes that write throw.
        /// </summary>
        readonly string idRepresentante;
        /// <summary>
        /// Only the exact value "N" turns on representative filtering. Any other value, including
        /// null or "n", shows all clients.
        /// </summary>
        readonly string exibirClientesGeral;

        #endregion

        #region Constructor

        /// <summary>
        /// Copies the user's values once. A null user throws here, before any query can run.
        /// </summary>
        public ClienteRepository(IConfiguration configuration, AuthenticatedUser user) : base(configuration)
        {
            this.idUsuario = user.IdUsuario;
            this.idRepresentante = user.IdRepresentante;
            this.exibirClientesGeral = user.ExibirClientesGeral;
        }

        #endregion

        #region CRUD

        /// <summary>
        /// Returns the clients from the ADDVWCLIENTES view, with their addresses attached.
        /// dataSincronizacao equal to DateTime.MinValue means no date filter, which gives a full
        /// load. A null or empty idCliente or cpfCnpj means no filter on that column.
        /// </summary>
        public async Task<List<Cliente>> GetCliente(DateTime dataSincronizacao, string idCliente, string cpfCnpj)
        {
            List<Cliente> clientes = new List<Cliente>();

            // Each call opens its own connection. The nested GetClienteEndereco calls below open
            // further connections while this reader is still open.
            using (IDbConnection connection = database.CreateOpenConnection())
            {
                // Guids are resolved through a grouped subquery over ADDCLIENTES across all users.
                // A client never written by InsertUpdateCliente gets its idCliente as its guid.
                // For example, client "C1" with no ADDCLIENTES row returns guidCliente "C1". If
                // several guids exist for one idCliente, the lowest by sort order is returned.
                // "WHERE 1 = 1" lets every later filter start with AND.
                string sql = $@"SELECT cli.*, COALESCE (tabcli.guidCliente,cli.idCliente) guidCliente FROM ADDVWCLIENTES cli LEFT JOIN (SELECT idCliente, MIN(guidCliente) guidCliente FROM ADDCLIENTES GROUP BY idCliente) tabcli ON tabcli.idCliente = cli.idCliente WHERE 1 = 1 ";
                // Strictly-greater comparison against the last sync time, so only rows changed
                // after it are returned. The sub-second part of dataSincronizacao is dropped by
                // the format string.
                if (dataSincronizacao > DateTime.MinValue) { sql = $@"{sql} AND cli.dataAlteracao > TO_DATE({database.ParameterPrefix}dataAlteracao,'DD/MM/YYYY HH24:MI:SS') "; }
                // A whitespace-only id passes this check but is bound trimmed to an empty string,
                // which Oracle treats as NULL, so such a filter matches no row.
                if (idCliente != null && idCliente != "") { sql = $@"{sql} AND cli.idCliente = {database.ParameterPrefix}idCliente "; }
                // Rows whose stored cpfCnpj is a single space are excluded. That is the value
                // InsertUpdateCliente writes for a blank one. Because of the else below, a
                // CPF/CNPJ lookup skips the representative restriction and searches all clients.
                if (cpfCnpj != null && cpfCnpj != "") { sql = $@"{sql} AND cli.cpfCnpj = {database.ParameterPrefix}cpfCnpj AND cli.cpfCnpj <> ' ' "; }
                else if (this.idRepresentante != null && this.idRepresentante != "" && this.exibirClientesGeral == "N")
                {
                    // Doubles the whole statement built so far, including any date and id filters.
                    // The first half keeps the representative's own clients. The second half adds
                    // other representatives' clients that have at least one order placed by this
                    // representative. The halves use = and <>, so no row appears in both. A client
                    // whose idRepresentante is NULL matches neither half and is left out.
                    sql = $@"{sql} AND cli.idRepresentante = {database.ParameterPrefix}idRepresentante  UNION ALL {sql} AND cli.idRepresentante <> {database.ParameterPrefix}idRepresentante  AND EXISTS (SELECT 1 FROM ADDVWPEDIDOS ped WHERE ped.idCliente = cli.idCliente AND ped.idRepresentante = {database.ParameterPrefix}idRepresentante)";
                }

                // Each parameter below is added under the same condition that appended its
                // placeholder above. This keeps every placeholder bound and adds no extra
                // parameters.
                using (var command = database.CreateCommand(sql, connection))
                {
                    // The string format matches the TO_DATE mask 'DD/MM/YYYY HH24:MI:SS' in the
                    // SQL: day, month, four-digit year and 24-hour time.
                    if (dataSincronizacao > DateTime.MinValue) { command.Parameters.Add(database.CreateParameter("dataAlteracao", dataSincronizacao.ToString("dd/MM/yyyy HH:mm:ss"))); }
                    if (idCliente != null && idCliente != "") { command.Parameters.Add(database.CreateParameter("idCliente", idCliente.Trim())); }
                    if (cpfCnpj != null && cpfCnpj != "") { command.Parameters.Add(database.CreateParameter("cpfCnpj", cpfCnpj.Trim())); }
                    else if (this.idRepresentante != null && this.idRepresentante != "" && this.exibirClientesGeral == "N") { command.Parameters.Add(database.CreateParameter("idRepresentante", this.idRepresentante.Trim())); }

                    // Rows are read one at a time. An empty result ends the loop at once and
                    // returns an empty list, never null.
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Convert.ToString turns a DBNull column into an empty string. The
                            // Int16, Int32, Decimal and DateTime conversions throw on DBNull, so
                            // those columns must be non-null in the view. Addresses are loaded
                            // with no date or address filter, but the same representative
                            // restriction applies inside GetClienteEndereco.
                            Cliente cliente = new Cliente
                            {
                                IdCliente = Convert.ToString(reader["idCliente"]),
                                GuidCliente  = Convert.ToString(reader["guidCliente"]),
                                NomeRazaoSocial = Convert.ToString(reader["nomeRazaoSocial"]),
                                ApelidoFantasia = Convert.ToString(reader["apelidoFantasia"]),
                                Ativo = Convert.ToInt16(reader["ativo"]),
                                Pessoa = Convert.ToString(reader["pessoa"]),
                                CpfCnpj = Convert.ToString(reader["cpfCnpj"]),
                                InscricaoEstadual = Convert.ToString(reader["inscricaoEstadual"]),
                                NomeContato = Convert.ToString(reader["nomeContato"]),
                                Celular = Convert.ToString(reader["celular"]),
                                Celular2 = Convert.ToString(reader["celular2"]),
                                Fone = Convert.ToString(reader["fone"]),
                                Fone2 = Convert.ToString(reader["fone2"]),
                                Ramal = Convert.ToString(reader["ramal"]),
                                Fax = Convert.ToString(reader["fax"]),
                                Email = Convert.ToString(reader["email"]),
                                Email2 = Convert.ToString(reader["email2"]),
                                DescricaoAtividade = Convert.ToString(reader["descricaoAtividade"]),
                                IdRepresentante = Convert.ToString(reader["idRepresentante"]),
                                IdTransportadora = Convert.ToString(reader["idTransportadora"]),
                                IdClassificacao = Convert.ToString(reader["idClassificacao"]),
                                NivelPagamento = Convert.ToInt32(reader["nivelPagamento"]),
                                IdCondicaoPagamento = Convert.ToString(reader["idCondicaoPagamento"]),
                                IdTabelaPreco = Convert.ToString(reader["idTabelaPreco"]),
                                ExcecaoFiscal = Convert.ToString(reader["excecaoFiscal"]),
                                CalcularIPI = Convert.ToInt16(reader["calcularIPI"]),
                                CalcularST = Convert.ToInt16(reader["calcularST"]),
                                LimiteCredito = Convert.ToDecimal(reader["limiteCredito"]),
                                DataInclusao = Convert.ToDateTime(reader["dataInclusao"]),
                                DataAlteracao = Convert.ToDateTime(reader["dataAlteracao"]),
                                InformacoesAdicionais = Convert.ToString(reader["informacoesAdicionais"]),
                                ClienteEnderecos = await this.GetClienteEndereco(DateTime.MinValue, Convert.ToString(reader["idCliente"]), null)
                            };

                            clientes.Add(cliente);
                        }
                    }
                }

                // Closes the connection explicitly before the using block disposes it.
                connection.Close();
            }

            // All the database work above runs synchronously. Awaiting an already completed task
            // does not yield, so the caller receives a task that is already finished.
            await Task.CompletedTask;

            return clientes;
        }

        /// <summary>
        /// Returns addresses from ADDVWCLIENTESXENDERECOS. It uses the same conventions as
        /// GetCliente: DateTime.MinValue means no date filter, and a null or empty idCliente or
        /// idEndereco means no filter on that column.
        /// </summary>
        public async Task<List<ClienteEndereco>> GetClienteEndereco(DateTime dataSincronizacao, string idCliente, string idEndereco)
        {
            List<ClienteEndereco> clienteEnderecos = new List<ClienteEndereco>();

            using (IDbConnection connection = database.CreateOpenConnection())
            {
                // The inner join drops any address whose client is missing from ADDVWCLIENTES.
                // Both guids come from ADDCLIENTESXENDERECOS grouped by idEndereco, falling back
                // to the view's own ids. An address's guidCliente therefore comes from the address
                // table, not from ADDCLIENTES.
                string sql = $@"SELECT cliend.*, COALESCE (tabcliend.guidEndereco,cliend.idEndereco) guidEndereco, COALESCE (tabcliend.guidCliente,cliend.idCliente) guidCliente FROM ADDVWCLIENTESXENDERECOS cliend INNER JOIN ADDVWCLIENTES cli ON cli.idCliente = cliend.idCliente LEFT JOIN (SELECT idEndereco, MIN(guidEndereco) guidEndereco, MIN(guidCliente) guidCliente FROM ADDCLIENTESXENDERECOS GROUP BY idEndereco) tabcliend ON tabcliend.idEndereco = cliend.idEndereco WHERE 1 = 1 ";
                if (dataSincronizacao > DateTime.MinValue) { sql = $@"{sql} AND cliend.dataAlteracao > TO_DATE({database.ParameterPrefix}dataAlteracao,'DD/MM/YYYY HH24:MI:SS') "; }
                if (idCliente != null && idCliente != "") { sql = $@"{sql} AND cliend.idCliente = {database.ParameterPrefix}idCliente "; }
                if (idEndereco != null && idEndereco != "") { sql = $@"{sql} AND cliend.idEndereco = {database.ParameterPrefix}idEndereco "; }
                // Unlike GetCliente, this restriction is not in an else branch. It applies even
                // when an address or client id is given, so a lookup of an address that belongs to
                // another representative's client without a shared order returns nothing.
                if (this.idRepresentante != null && this.idRepresentante != "" && this.exibirClientesGeral == "N")
                {
                    // Uses the same two-branch UNION ALL as GetCliente, tested against the joined
                    // client's representative. Any id and date filters appended above are repeated
                    // in both halves.
                    sql = $@"{sql} AND cli.idRepresentante = {database.ParameterPrefix}idRepresentante  UNION ALL {sql} AND cli.idRepresentante <> {database.ParameterPrefix}idRepresentante  AND EXISTS (SELECT 1 FROM ADDVWPEDIDOS ped WHERE ped.idCliente = cli.idCliente AND ped.idRepresentante = {database.ParameterPrefix}idRepresentante)";
                }

                using (var command = database.CreateCommand(sql, connection))
                {
                    // Parameters mirror the conditions that built the SQL, one for one, so each
                    // placeholder has a bound value.
                    if (dataSincronizacao > DateTime.MinValue) { command.Parameters.Add(database.CreateParameter("dataAlteracao", dataSincronizacao.ToString("dd/MM/yyyy HH:mm:ss"))); }
                    if (idCliente != null && idCliente != "") { command.Parameters.Add(database.CreateParameter("idCliente", idCliente.Trim())); }
                    if (idEndereco != null && idEndereco != "") { command.Parameters.Add(database.CreateParameter("idEndereco", idEndereco.Trim())); }
                    if (this.idRepresentante != null && this.idRepresentante != "" && this.exibirClientesGeral == "N") { command.Parameters.Add(database.CreateParameter("idRepresentante", this.idRepresentante.Trim())); }

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Cep is converted to an integer, so leading zeros are not kept. For
                            // example, a stored "01310100" becomes 1310100. Ordenacao and Cep use
                            // Convert.ToInt32, which throws on DBNull or on text that is not a
                            // number.
                            ClienteEndereco clienteEndereco = new ClienteEndereco()
                            {
                                IdEndereco = Convert.ToString(reader["idEndereco"]),
                                GuidEndereco = Convert.ToString(reader["guidEndereco"]),
                                IdCliente = Convert.ToString(reader["idCliente"]),
                                GuidCliente = Convert.ToString(reader["guidCliente"]),
                                Ativo = Convert.ToInt16(reader["ativo"]),
                                Principal = Convert.ToInt16(reader["principal"]),
                                Ordenacao = Convert.ToInt32(reader["ordenacao"]),
                                Cep = Convert.ToInt32(reader["cep"]),
                                Logradouro = Convert.ToString(reader["logradouro"]),
                                Numero = Convert.ToString(reader["numero"]),
                                Complemento = Convert.ToString(reader["complemento"]),
                                BairroDistrito = Convert.ToString(reader["bairroDistrito"]),
                                IdMunicipio = Convert.ToString(reader["idMunicipio"]),
                                DataInclusao = Convert.ToDateTime(reader["dataInclusao"]),
                                DataAlteracao = Convert.ToDateTime(reader["dataAlteracao"]),
                                InformacoesAdicionais = Convert.ToString(reader["informacoesAdicionais"]),
                            };

                            clienteEnderecos.Add(clienteEndereco);
                        }
                    }
                }

                // Closes the connection explicitly before the using block disposes it.
                connection.Close();
            }

            // The method completes synchronously. This await does not yield.
            await Task.CompletedTask;

            return clienteEnderecos;
        }

        /// <summary>
        /// Returns titles from ADDVWTITULOS joined to their clients. DateTime.MinValue means no
        /// date filter, and a null or empty idCliente or idTitulo means no filter on that column.
        /// </summary>
        public async Task<List<Titulo>> GetTitulo(DateTime dataSincronizacao, string idCliente, string idTitulo)
        {
            List<Titulo> titulos = new List<Titulo>();

            using (IDbConnection connection = database.CreateOpenConnection())
            {
                // The inner join keeps only titles whose client appears in ADDVWCLIENTES, so the
                // representative filter can be tested on the client.
                string sql = $@"SELECT tit.* FROM ADDVWTITULOS tit INNER JOIN ADDVWCLIENTES cli ON cli.idCliente = tit.idCliente WHERE 1 = 1 ";
                // Narrower than the client and address queries: only titles of the
                // representative's own clients are returned. No UNION branch adds clients reached
                // through orders.
                if (this.idRepresentante != null && this.idRepresentante != "" && this.exibirClientesGeral == "N") { sql = $@"{sql} AND cli.idRepresentante = {database.ParameterPrefix}idRepresentante "; }
                if (dataSincronizacao > DateTime.MinValue) { sql = $@"{sql} AND tit.dataAlteracao > TO_DATE({database.ParameterPrefix}dataAlteracao,'DD/MM/YYYY HH24:MI:SS') "; }
                if (idCliente != null && idCliente != "") { sql = $@"{sql} AND tit.idCliente = {database.ParameterPrefix}idCliente "; }
                if (idTitulo != null && idTitulo != "") { sql = $@"{sql} AND tit.idTitulo = {database.ParameterPrefix}idTitulo "; }

                using (var command = database.CreateCommand(sql, connection))
                {
                    // Parameters are added in the same order, and under the same conditions, as
                    // their placeholders were appended to the SQL.
                    if (this.idRepresentante != null && this.idRepresentante != "" && this.exibirClientesGeral == "N") { command.Parameters.Add(database.CreateParameter("idRepresentante", this.idRepresentante.Trim())); }
                    if (dataSincronizacao > DateTime.MinValue) { command.Parameters.Add(database.CreateParameter("dataAlteracao", dataSincronizacao.ToString("dd/MM/yyyy HH:mm:ss"))); }
                    if (idCliente != null && idCliente != "") { command.Parameters.Add(database.CreateParameter("idCliente", idCliente.Trim())); }
                    if (idTitulo != null && idTitulo != "") { command.Parameters.Add(database.CreateParameter("idTitulo", idTitulo.Trim())); }

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // DataEmissao, DataVencimento, ValorSaldo and both audit dates must be
                            // non-null, because their conversions throw on DBNull. Text columns
                            // become empty strings when null.
                            Titulo titulo = new Titulo
                            {
                                IdTitulo = Convert.ToString(reader["idTitulo"]),
                                IdEstabelecimento = Convert.ToString(reader["idEstabelecimento"]),
                                IdCliente = Convert.ToString(reader["idCliente"]),
                                Documento = Convert.ToString(reader["documento"]),
                                Parcela = Convert.ToString(reader["Parcela"]),
                                DataEmissao = Convert.ToDateTime(reader["dataEmissao"]),
                                DataVencimento = Convert.ToDateTime(reader["dataVencimento"]),
                                ValorSaldo = Convert.ToDecimal(reader["valorSaldo"]),
                                DataInclusao = Convert.ToDateTime(reader["dataInclusao"]),
                                DataAlteracao = Convert.ToDateTime(reader["dataAlteracao"]),
                                InformacoesAdicionais = Convert.ToString(reader["informacoesAdicionais"])
                            };

                            titulos.Add(titulo);
                        }
                    }
                }

                // Closes the connection explicitly before the using block disposes it.
                connection.Close();
            }

            // Runs synchronously. The returned task is already complete.
            await Task.CompletedTask;

            return titulos;
        }

        /// <summary>
        /// Writes each client, then all of that client's addresses, as one unit. Either every row
        /// is applied or, on any exception, none are, and the exception is passed on to the caller.
        /// </summary>
        public async Task InsertUpdateCliente(List<Cliente> clientes)
        {
            using (IDbConnection connection = database.CreateOpenConnection())
            {
                // Upsert keyed on idUsuario plus guidCliente. The USING clause is a one-row source
                // built from the bound parameters, so each execution affects at most one row. On a
                // match, only the contact fields, dataAlteracao and informacoesAdicionais are
                // overwritten, and sincronizado is reset to 'N'. Name, document, representative,
                // commercial and credit fields are written only on the first insert.
                string sqlCliente =
                    $@"MERGE {database.ParameterMerge} ADDCLIENTES a 
                        USING
                            (
                                SELECT 
				                    {database.ParameterPrefix}idUsuario idUsuario, 
				                    {database.ParameterPrefix}guidCliente guidCliente, 
				                    {database.ParameterPrefix}idCliente idCliente,
				                    {database.ParameterPrefix}nomeRazaoSocial nomeRazaoSocial, 
				                    {database.ParameterPrefix}apelidoFantasia apelidoFantasia, 
				                    {database.ParameterPrefix}ativo ativo, 
				                    {database.ParameterPrefix}pessoa pessoa,
				                    {database.ParameterPrefix}cpfCnpj cpfCnpj, 
				                    {database.ParameterPrefix}inscricaoEstadual inscricaoEstadual, 
				                    {database.ParameterPrefix}nomeContato nomeContato, 
				                    {database.ParameterPrefix}celular celular, 
				                    {database.ParameterPrefix}celular2 celular2, 
				                    {database.ParameterPrefix}fone fone, 
				                    {database.ParameterPrefix}fone2 fone2, 
				                    {database.ParameterPrefix}ramal ramal, 
				                    {database.ParameterPrefix}fax fax, 
				                    {database.ParameterPrefix}email email, 
				                    {database.ParameterPrefix}email2 email2, 
				                    {database.ParameterPrefix}idRepresentante idRepresentante, 
				                    {database.ParameterPrefix}idTransportadora idTransportadora, 
				                    {database.ParameterPrefix}idClassificacao idClassificacao, 
				                    {database.ParameterPrefix}nivelPagamento nivelPagamento, 
				                    {database.ParameterPrefix}idCondicaoPagamento idCondicaoPagamento, 
				                    {database.ParameterPrefix}idTabelaPreco idTabelaPreco, 
				                    {database.ParameterPrefix}calcularIPI calcularIPI, 
				                    {database.ParameterPrefix}calcularST calcularST, 
				                    {database.ParameterPrefix}limiteCredito limiteCredito, 
				                    TO_DATE({database.ParameterPrefix}dataInclusao,'DD/MM/YYYY HH24:MI:SS') dataInclusao,
				                    TO_DATE({database.ParameterPrefix}dataAlteracao,'DD/MM/YYYY HH24:MI:SS') dataAlteracao,
				                    {database.ParameterPrefix}informacoesAdicionais informacoesAdicionais, 
				                    {database.ParameterPrefix}sincronizado sincronizado {database.ParameterFromDual}
                            )
                        b 
                            ON (a.idUsuario = b.idUsuario AND a.guidCliente = b.guidCliente)
                        WHEN MATCHED
                            THEN UPDATE SET
								a.celular = b.celular, 
								a.celular2 = b.celular2,
								a.fone = b.fone, 
								a.fone2 =  b.fone2,	
								a.ramal =  b.ramal,
								a.fax =  b.fax,
								a.email =  b.email,
								a.email2 = b.email2,
								a.dataAlteracao = b.dataAlteracao,
								a.informacoesAdicionais = b.informacoesAdicionais,
								a.sincronizado = 'N'
                        WHEN NOT MATCHED
                            THEN INSERT
                                (
									idUsuario, guidCliente, idCliente,
									nomeRazaoSocial, apelidoFantasia, ativo,
									pessoa, cpfCnpj, inscricaoEstadual,
									nomeContato, celular, celular2, 
									fone, fone2, ramal, 
									fax, email, email2,
									idRepresentante, idTransportadora, idClassificacao,
									nivelPagamento, idCondicaoPagamento, idTabelaPreco,
									calcularIPI, calcularST, limiteCredito, 
									dataInclusao, dataAlteracao, informacoesAdicionais,
									sincronizado
                                )
                            VALUES
                                (
									b.idUsuario, b.guidCliente, b.idCliente,
									b.nomeRazaoSocial, b.apelidoFantasia, b.ativo,
									b.pessoa, b.cpfCnpj, b.inscricaoEstadual,
									b.nomeContato, b.celular, b.celular2, 
									b.fone, b.fone2, b.ramal, 
									b.fax, b.email, b.email2,
									b.idRepresentante, b.idTransportadora, b.idClassificacao,
									b.nivelPagamento, b.idCondicaoPagamento, b.idTabelaPreco,
									b.calcularIPI, b.calcularST, b.limiteCredito, 
									b.dataInclusao, b.dataAlteracao, b.informacoesAdicionais,
									b.sincronizado
                                )";

                // Address upsert keyed on idUsuario plus guidEndereco. On a match, it can move the
                // address to another client guid and update its location fields and dates. ativo
                // and principal are set only when the row is first inserted.
                string sqlEndereco =
                    $@"MERGE {database.ParameterMerge} ADDCLIENTESXENDERECOS a 
                        USING
                            (
                                SELECT 
                                    {database.ParameterPrefix}idUsuario idUsuario,
                                    {database.ParameterPrefix}guidEndereco guidEndereco,
                                    {database.ParameterPrefix}idEndereco idEndereco,
                                    {database.ParameterPrefix}guidCliente guidCliente,
                                    {database.ParameterPrefix}ativo ativo,
                                    {database.ParameterPrefix}principal principal,
                                    {database.ParameterPrefix}ordenacao ordenacao,
                                    {database.ParameterPrefix}cep cep,
                                    {database.ParameterPrefix}logradouro logradouro,
                                    {database.ParameterPrefix}numero numero,
                                    {database.ParameterPrefix}complemento complemento,
                                    {database.ParameterPrefix}bairroDistrito bairroDistrito,
                                    {database.ParameterPrefix}idMunicipio idMunicipio,
                                    TO_DATE({database.ParameterPrefix}dataInclusao,'DD/MM/YYYY HH24:MI:SS') dataInclusao,
                                    TO_DATE({database.ParameterPrefix}dataAlteracao,'DD/MM/YYYY HH24:MI:SS') dataAlteracao,
                                    {database.ParameterPrefix}informacoesAdicionais informacoesAdicionais,
                                    {database.ParameterPrefix}sincronizado sincronizado {database.ParameterFromDual}
                            )
                        b 
                            ON (a.idUsuario = b.idUsuario AND a.guidEndereco = b.guidEndereco)
                        WHEN MATCHED
                            THEN UPDATE SET
                                a.guidCliente = b.guidCliente, 
                                a.ordenacao = b.ordenacao, 
                                a.cep = b.cep, 
                                a.logradouro =  b.logradouro, 
                                a.numero =  b.numero,
                                a.complemento =  b.complemento,
                                a.bairroDistrito =  b.bairroDistrito,
                                a.idMunicipio = b.idMunicipio,
                                a.dataAlteracao = b.dataAlteracao,
                                a.informacoesAdicionais = b.informacoesAdicionais,
                                a.sincronizado = 'N'
                        WHEN NOT MATCHED 
                            THEN INSERT
                                (
                                    idUsuario, guidEndereco, idEndereco, guidCliente,
                                    ativo, principal, ordenacao, cep, 
                                    logradouro, numero, complemento, bairroDistrito,
                                    idMunicipio, dataInclusao, dataAlteracao, informacoesAdicionais,
                                    sincronizado
                                )
                            VALUES
                                (
                                    b.idUsuario, b.guidEndereco, b.idEndereco, b.guidCliente,
                                    b.ativo, b.principal, b.ordenacao, b.cep, 
                                    b.logradouro, b.numero, b.complemento, b.bairroDistrito,
                                    b.idMunicipio, b.dataInclusao, b.dataAlteracao, b.informacoesAdicionais,
                                    b.sincronizado
                            )";

                // A single transaction covers every client and address in the list, so a failure
                // on the last row also undoes the first.
                IDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    // An empty list runs no commands and only commits an empty transaction.
                    foreach (Cliente cliente in clientes)
                    {
                        // A new command is built per client, because each one binds a fresh set of
                        // parameters to the same SQL text.
                        using (var command = database.CreateCommand(sqlCliente, connection))
                        {
                            // Trim on the user id throws if it is null. The throw is caught below
                            // and rolls back everything written so far.
                            command.Parameters.Add(database.CreateParameter("idUsuario", this.idUsuario.Trim()));
                            // GuidCliente is the match key and must be non-null, because Trim is
                            // called on it directly.
                            command.Parameters.Add(database.CreateParameter("guidCliente", cliente.GuidCliente.Trim()));
                            // This pattern repeats for each text field: null, empty or
                            // whitespace-only values are stored as a single space, and other
                            // values are trimmed. For example, "  abc " becomes "abc" and "   "
                            // becomes " ".
                            command.Parameters.Add(database.CreateParameter("idCliente", cliente.IdCliente != null && cliente.IdCliente.Trim() != "" ? cliente.IdCliente.Trim() : " "));
                            command.Parameters.Add(database.CreateParameter("nomeRazaoSocial", cliente.NomeRazaoSocial != null && cliente.NomeRazaoSocial.Trim() != "" ? cliente.NomeRazaoSocial.Trim() : " "));
                            command.Parameters.Add(database.CreateParameter("apelidoFantasia", cliente.ApelidoFantasia != null && cliente.ApelidoFantasia.Trim() != "" ? cliente.ApelidoFantasia.Trim() : " "));
                            command.Parameters.Add(database.CreateParameter("ativo", cliente.Ativo));
                            command.Parameters.Add(database.CreateParameter("pessoa", cliente.Pessoa != null && cliente.Pessoa.Trim() != "" ? cliente.Pessoa.Trim() : " "));
                            command.Parameters.Add(database.CreateParameter("cpfCnpj", cliente.CpfCnpj != null && cliente.CpfCnpj.Trim() != "" ? cliente.CpfCnpj.Trim() : " "));
                            command.Parameters.Add(database.CreateParameter("inscricaoEstadual", cliente.InscricaoEstadual != null && cliente.InscricaoEstadual.Trim() != "" ? cliente.InscricaoEstadual.Trim() : " "));
                            command.Parameters.Add(database.CreateParameter("nomeContato", cliente.NomeContato != null && cliente.NomeContato.Trim() != "" ? cliente.NomeContato.Trim() : " "));
                            command.Parameters.Add(database.CreateParameter("celular", cliente.Celular != null && cliente.Celular.Trim() != "" ? cliente.Celular.Trim() : " "));
                            command.Parameters.Add(database.CreateParameter("celular2", cliente.Celular2 != null && cliente.Celular2.Trim() != "" ? cliente.Celular2.Trim() : " "));
                            command.Parameters.Add(database.CreateParameter("fone", cliente.Fone != null && cliente.Fone.Trim() != "" ? cliente.Fone.Trim() : " "));
                            command.Parameters.Add(database.CreateParameter("fone2", cliente.Fone2 != null && cliente.Fone2.Trim() != "" ? cliente.Fone2.Trim() : " "));
                            command.Parameters.Add(database.CreateParameter("ramal", cliente.Ramal != null && cliente.Ramal.Trim() != "" ? cliente.Ramal.Trim() : " "));
                            command.Parameters.Add(database.CreateParameter("fax", cliente.Fax != null && cliente.Fax.Trim() != "" ? cliente.Fax.Trim() : " "));
                            command.Parameters.Add(database.CreateParameter("email", cliente.Email != null && cliente.Email.Trim() != "" ? cliente.Email.Trim() : " "));
                            command.Parameters.Add(database.CreateParameter("email2", cliente.Email2 != null && cliente.Email2.Trim() != "" ? cliente.Email2.Trim() : " "));
                            // The representative comes from the authenticated user, not from the
                            // Cliente object. Any IdRepresentante set on the client is ignored
                            // here.
                            command.Parameters.Add(database.CreateParameter("idRepresentante", this.idRepresentante.Trim()));
                            command.Parameters.Add(database.CreateParameter("idTransportadora", cliente.IdTransportadora != null && cliente.IdTransportadora.Trim() != "" ? cliente.IdTransportadora.Trim() : " "));
                            command.Parameters.Add(database.CreateParameter("idClassificacao", cliente.IdClassificacao != null && cliente.IdClassificacao.Trim() != "" ? cliente.IdClassificacao.Trim() : " "));
                            command.Parameters.Add(database.CreateParameter("nivelPagamento", cliente.NivelPagamento));
                            command.Parameters.Add(database.CreateParameter("idCondicaoPagamento", cliente.IdCondicaoPagamento != null && cliente.IdCondicaoPagamento.Trim() != "" ? cliente.IdCondicaoPagamento.Trim() : " "));
                            command.Parameters.Add(database.CreateParameter("idTabelaPreco", cliente.IdTabelaPreco != null && cliente.IdTabelaPreco.Trim() != "" ? cliente.IdTabelaPreco.Trim() : " "));
                            command.Parameters.Add(database.CreateParameter("calcularIPI", cliente.CalcularIPI));
                            command.Parameters.Add(database.CreateParameter("calcularST", cliente.CalcularST));
                            command.Parameters.Add(database.CreateParameter("limiteCredito", cliente.LimiteCredito));
                            // Dates are sent as text in the format the SQL's TO_DATE mask expects.
                            // Any fraction of a second is dropped.
                            command.Parameters.Add(database.CreateParameter("dataInclusao", cliente.DataInclusao.ToString("dd/MM/yyyy HH:mm:ss").Trim()));
                            command.Parameters.Add(database.CreateParameter("dataAlteracao", cliente.DataAlteracao.ToString("dd/MM/yyyy HH:mm:ss").Trim()));
                            command.Parameters.Add(database.CreateParameter("informacoesAdicionais", cliente.InformacoesAdicionais != null && cliente.InformacoesAdicionais.Trim() != "" ? cliente.InformacoesAdicionais.Trim() : " "));
                            // Every written row is flagged as not synchronized. The MERGE update
                            // branch also sets 'N' itself.
                            command.Parameters.Add(database.CreateParameter("sincronizado", "N"));
                            // The client row is written before its addresses, all on the same
                            // connection and inside the open transaction.
                            command.ExecuteNonQuery();

                            // ClienteEnderecos must be non-null. A null list throws here and rolls
                            // back the whole batch.
                            foreach (ClienteEndereco clienteEndereco in cliente.ClienteEnderecos)
                            {
                                using (var commandEndereco = database.CreateCommand(sqlEndereco, connection))
                                {
                                    commandEndereco.Parameters.Add(database.CreateParameter("idUsuario", this.idUsuario.Trim()));
                                    // GuidEndereco is the address match key. It must be non-null,
                                    // since it is trimmed without a check.
                                    commandEndereco.Parameters.Add(database.CreateParameter("guidEndereco", clienteEndereco.GuidEndereco.Trim()));
                                    commandEndereco.Parameters.Add(database.CreateParameter("idEndereco", clienteEndereco.IdEndereco != null && clienteEndereco.IdEndereco.Trim() != "" ? clienteEndereco.IdEndereco.Trim() : " "));
                                    // Links the address to its client by guid. On an existing
                                    // address, this value overwrites the stored link.
                                    commandEndereco.Parameters.Add(database.CreateParameter("guidCliente", clienteEndereco.GuidCliente.Trim()));
                                    commandEndereco.Parameters.Add(database.CreateParameter("ativo", clienteEndereco.Ativo));
                                    commandEndereco.Parameters.Add(database.CreateParameter("principal", clienteEndereco.Principal));
                                    commandEndereco.Parameters.Add(database.CreateParameter("ordenacao", clienteEndereco.Ordenacao));
                                    // Ordinal and numeric fields are bound as they are, with no
                                    // blank-to-space substitution.
                                    commandEndereco.Parameters.Add(database.CreateParameter("cep", clienteEndereco.Cep));
                                    commandEndereco.Parameters.Add(database.CreateParameter("logradouro", clienteEndereco.Logradouro != null && clienteEndereco.Logradouro.Trim() != "" ? clienteEndereco.Logradouro.Trim() : " "));
                                    commandEndereco.Parameters.Add(database.CreateParameter("numero", clienteEndereco.Numero != null && clienteEndereco.Numero.Trim() != "" ? clienteEndereco.Numero.Trim() : " "));
                                    commandEndereco.Parameters.Add(database.CreateParameter("complemento", clienteEndereco.Complemento != null && clienteEndereco.Complemento.Trim() != "" ? clienteEndereco.Complemento.Trim() : " "));
                                    commandEndereco.Parameters.Add(database.CreateParameter("bairroDistrito", clienteEndereco.BairroDistrito != null && clienteEndereco.BairroDistrito.Trim() != "" ? clienteEndereco.BairroDistrito.Trim() : " "));
                                    commandEndereco.Parameters.Add(database.CreateParameter("idMunicipio", clienteEndereco.IdMunicipio != null && clienteEndereco.IdMunicipio.Trim() != "" ? clienteEndereco.IdMunicipio.Trim() : " "));
                                    commandEndereco.Parameters.Add(database.CreateParameter("dataInclusao", clienteEndereco.DataInclusao.ToString("dd/MM/yyyy HH:mm:ss").Trim()));
                                    commandEndereco.Parameters.Add(database.CreateParameter("dataAlteracao", clienteEndereco.DataAlteracao.ToString("dd/MM/yyyy HH:mm:ss").Trim()));
                                    commandEndereco.Parameters.Add(database.CreateParameter("informacoesAdicionais", clienteEndereco.InformacoesAdicionais != null && clienteEndereco.InformacoesAdicionais.Trim() != "" ? clienteEndereco.InformacoesAdicionais.Trim() : " "));
                                    // Each address row is also flagged 'N', as its client was.
                                    commandEndereco.Parameters.Add(database.CreateParameter("sincronizado", "N"));
                                    commandEndereco.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                    // Reached only when every client and address command has succeeded.
                    transaction.Commit();
                }
                catch
                {
                    // Undoes all rows written in this call, then rethrows with the original stack
                    // trace.
                    transaction.Rollback();
                    throw;
                }
                finally
                {
                    // Runs on both success and failure, after the commit or rollback.
                    transaction.Dispose();
                }

                // Closes the connection explicitly before the using block disposes it.
                connection.Close();
            }

            // All writes have already finished synchronously. This await only lets the method
            // return a completed task.
            await Task.CompletedTask;
        }

        #endregion
    }
}
