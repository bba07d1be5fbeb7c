/*
 * Customer record as the repositories read and write it, with its addresses carried in
 * ClienteEnderecos so that a whole customer moves as one object.
 */
using System;
using System.Collections.Generic;

namespace JallaVan.Application.Models
{
    public class Cliente
    {
        public string IdCliente { get; set; }
        /// <summary>
        /// The tests expect GuidCliente to equal IdCliente for a customer no device has saved, and
        /// a new customer sent from a device to carry a guid but no IdCliente.
        /// </summary>
        public string GuidCliente { get; set; }
        public string NomeRazaoSocial { get; set; }
        public string ApelidoFantasia { get; set; }
        /// <summary>
        /// Ativo, CalcularIPI and CalcularST are stored as numbers; the rows the tests insert use 0
        /// and 1.
        /// </summary>
        public short Ativo { get; set; }
        public string Pessoa { get; set; }
        public string CpfCnpj { get; set; }
        public string InscricaoEstadual { get; set; }
        public string NomeContato { get; set; }
        public string Celular { get; set; }
        public string Celular2 { get; set; }
        public string Fone { get; set; }
        public string Fone2 { get; set; }
        public string Ramal { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Email2 { get; set; }
        public string DescricaoAtividade { get; set; }
        public string IdRepresentante { get; set; }
        public string IdTransportadora { get; set; }
        public string IdClassificacao { get; set; }
        public int NivelPagamento { get; set; }
        public string IdCondicaoPagamento { get; set; }
        public string IdTabelaPreco { get; set; }
        public string ExcecaoFiscal { get; set; }
        public short CalcularIPI { get; set; }
        public short CalcularST { get; set; }
        public decimal LimiteCredito { get; set; }
        public DateTime DataInclusao { get; set; }
        /// <summary>
        /// The Get methods compare this with the sync date they take, and the tests expect only
        /// customers changed strictly after that date.
        /// </summary>
        public DateTime DataAlteracao { get; set; }
        public string InformacoesAdicionais { get; set; }
        public List<ClienteEndereco> ClienteEnderecos { get; set; }
    }
}
