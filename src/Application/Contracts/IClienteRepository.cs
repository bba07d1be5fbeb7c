/*
 * Contract for reading customers, addresses and receivables changed after a sync date, each
 * optionally narrowed by an id or by cpfCnpj, and for saving a batch of customers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JallaVan.Application.Models;

namespace JallaVan.Application.Contracts
{
    public interface IClienteRepository
    {
        Task<List<Cliente>> GetCliente(DateTime dataSincronizacao, string idCliente, string cpfCnpj);
        Task<List<ClienteEndereco>> GetClienteEndereco(DateTime dataSincronizacao, string idCliente, string idEndereco);
        Task<List<Titulo>> GetTitulo(DateTime dataSincronizacao, string idCliente, string idTitulo);
        Task InsertUpdateCliente(List<Cliente> clientes);
    }
}
