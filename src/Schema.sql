-- The tables that the repositories read and write as their own. Plain SQL that Oracle and
-- PostgreSQL both take; the ADDVW* views belong to the ERP.

CREATE TABLE ADDPERFISUSUARIOS (
    idPerfilUsuario VARCHAR(20),
    exibirClientesGeral NUMERIC(1),
    ativo NUMERIC(1)
);

CREATE TABLE ADDUSUARIOS (
    idUsuario VARCHAR(20),
    idRepresentante VARCHAR(20),
    idPerfilUsuario VARCHAR(20),
    login VARCHAR(100),
    senha VARCHAR(100),
    email VARCHAR(200),
    ativo NUMERIC(1)
);

CREATE TABLE ADDCLIENTES (
    idUsuario VARCHAR(20),
    guidCliente VARCHAR(50),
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
    idRepresentante VARCHAR(20),
    idTransportadora VARCHAR(20),
    idClassificacao VARCHAR(20),
    nivelPagamento NUMERIC(9),
    idCondicaoPagamento VARCHAR(20),
    idTabelaPreco VARCHAR(20),
    calcularIPI NUMERIC(1),
    calcularST NUMERIC(1),
    limiteCredito NUMERIC(15,2),
    dataInclusao TIMESTAMP,
    dataAlteracao TIMESTAMP,
    informacoesAdicionais VARCHAR(2000),
    sincronizado VARCHAR(1)
);

CREATE TABLE ADDCLIENTESXENDERECOS (
    idUsuario VARCHAR(20),
    guidEndereco VARCHAR(50),
    idEndereco VARCHAR(20),
    guidCliente VARCHAR(50),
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
    informacoesAdicionais VARCHAR(2000),
    sincronizado VARCHAR(1)
);
