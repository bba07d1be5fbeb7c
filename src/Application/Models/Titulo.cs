/*
 * Receivable of a customer, identified by Documento and Parcela, with its dates and ValorSaldo;
 * the repository contract offers no way to write these.
 */
using System;

namespace JallaVan.Application.Models
{
    public class Titulo
    {
        public string IdTitulo { get; set; }
        public string IdEstabelecimento { get; set; }
        public string IdCliente { get; set; }
        public string Documento { get; set; }
        public string Parcela { get; set; }
        public DateTime DataEmissao { get; set; }
        public DateTime DataVencimento { get; set; }
        /// <summary>
        /// Decimal, so the balance keeps its cents exactly.
        /// </summary>
        public decimal ValorSaldo { get; set; }
        public DateTime DataInclusao { get; set; }
        public DateTime DataAlteracao { get; set; }
        public string InformacoesAdicionais { get; set; }
    }
}
