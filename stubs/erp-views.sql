-- Stand-in for the Oracle server: the ERP's ADDVW* views, made plain tables with the columns
-- that the repositories read.

CREATE TABLE ADDVWREPRESENTANTES (
    idRepresentante VARCHAR(20),
    nomeRazaoSocial VARCHAR(200)
);

CREATE TABLE ADDVWCLIENTES (
    idCliente VARCHAR(20),
    nomeRazaoSocial VARCHAR(200),
    apelidoFantasia VARCHAR(200),
    ativo NUMERIC(1),
    pessoa VARCHAR(1),
    cpfCnpj VARCHAR(20),
    inscricaoEstadual VARCHAR(20),
    nomeContato VARCHAR(100),
    celular VARCHAR(20),
    celular2 VARCHAR(20),
    fone VARCHAR(20),
    fone2 VARCHAR(20),
    ramal VARCHAR(10),
    fax VARCHAR(20),
    email VARCHAR(200),
    email2 VARCHAR(200),
    descricaoAtividade VARCHAR(200),
    idRepresentante VARCHAR(20),
    idTransportadora VARCHAR(20),
    idClassificacao VARCHAR(20),
    nivelPagamento NUMERIC(9),
    idCondicaoPagamento VARCHAR(20),
    idTabelaPreco VARCHAR(20),
    excecaoFiscal VARCHAR(20),
    calcularIPI NUMERIC(1),
    calcularST NUMERIC(1),
    limiteCredito NUMERIC(15,2),
    dataInclusao TIMESTAMP,
    dataAlteracao TIMESTAMP,
    informacoesAdicionais VARCHAR(2000)
);

CREATE TABLE ADDVWCLIENTESXENDERECOS (
    idEndereco VARCHAR(20),
    idCliente VARCHAR(20),
    ativo NUMERIC(1),
    principal NUMERIC(1),
    ordenacao NUMERIC(9),
    cep NUMERIC(8),
    logradouro VARCHAR(200),
    numero VARCHAR(20),
    complemento VARCHAR(100),
    bairroDistrito VARCHAR(100),
    idMunicipio VARCHAR(20),
    dataInclusao TIMESTAMP,
    dataAlteracao TIMESTAMP,
    informacoesAdicionais VARCHAR(2000)
);

CREATE TABLE ADDVWTITULOS (
    idTitulo VARCHAR(20),
    idEstabelecimento VARCHAR(20),
    idCliente VARCHAR(20),
    documento VARCHAR(20),
    parcela VARCHAR(10),
    dataEmissao TIMESTAMP,
    dataVencimento TIMESTAMP,
    valorSaldo NUMERIC(15,2),
    dataInclusao TIMESTAMP,
    dataAlteracao TIMESTAMP,
    informacoesAdicionais VARCHAR(2000)
);

CREATE TABLE ADDVWPEDIDOS (
    idCliente VARCHAR(20),
    idRepresentante VARCHAR(20)
);
