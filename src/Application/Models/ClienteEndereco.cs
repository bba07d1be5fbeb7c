/*
 * Customer address, tied to its customer by IdCliente and, for addresses saved from a device, by
 * GuidCliente.
 */
using System;

namespace JallaVan.Application.Models
{
    public class ClienteEndereco
    {
        public string IdEndereco { get; set; }
        public string GuidEndereco { get; set; }
        public string IdCliente { get; set; }
        public string GuidCliente { get; set; }
        public short Ativo { get; set; }
        public short Principal { get; set; }
        public int Ordenacao { get; set; }
        /// <summary>
        /// Cep is kept as an int, so a postal code that starts with zero loses that digit when
        /// printed.
        /// </summary>
        public int Cep { get; set; }
        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string BairroDistrito { get; set; }
        public string IdMunicipio { get; set; }
        public DateTime DataInclusao { get; set; }
        public DateTime DataAlteracao { get; set; }
        public string InformacoesAdicionais { get; set; }
    }
}
