-- Stand-in for the Oracle server: a few ERP rows for the example to show.
INSERT INTO ADDPERFISUSUARIOS (idPerfilUsuario, exibirClientesGeral, ativo) VALUES ('1', 0, 1);
INSERT INTO ADDVWREPRESENTANTES (idRepresentante, nomeRazaoSocial) VALUES ('10', 'Silva Representações');
INSERT INTO ADDVWREPRESENTANTES (idRepresentante, nomeRazaoSocial) VALUES ('20', 'Souza Comercial');
INSERT INTO ADDUSUARIOS (idUsuario, idRepresentante, idPerfilUsuario, login, senha, email, ativo)
    VALUES ('1', '10', '1', 'vendedor', 'senha123', 'vendedor@example.com', 1);

INSERT INTO ADDVWCLIENTES (idCliente, nomeRazaoSocial, apelidoFantasia, ativo, pessoa, cpfCnpj, idRepresentante,
    nivelPagamento, calcularIPI, calcularST, limiteCredito, dataInclusao, dataAlteracao)
    VALUES ('100', 'Mercado Bom Preço Ltda', 'Bom Preço', 1, 'J', '11222333000144', '10', 1, 1, 0, 5000, '2026-01-05 09:00:00', '2026-02-01 14:30:00');
INSERT INTO ADDVWCLIENTES (idCliente, nomeRazaoSocial, apelidoFantasia, ativo, pessoa, cpfCnpj, idRepresentante,
    nivelPagamento, calcularIPI, calcularST, limiteCredito, dataInclusao, dataAlteracao)
    VALUES ('200', 'Padaria Pão Quente', 'Pão Quente', 1, 'J', '55666777000188', '20', 2, 0, 0, 1500, '2026-01-06 10:00:00', '2026-01-06 10:00:00');
INSERT INTO ADDVWCLIENTES (idCliente, nomeRazaoSocial, apelidoFantasia, ativo, pessoa, cpfCnpj, idRepresentante,
    nivelPagamento, calcularIPI, calcularST, limiteCredito, dataInclusao, dataAlteracao)
    VALUES ('300', 'João Pereira', 'João', 1, 'F', '12345678909', '20', 1, 0, 0, 800, '2026-01-07 11:00:00', '2026-01-07 11:00:00');

INSERT INTO ADDVWCLIENTESXENDERECOS (idEndereco, idCliente, ativo, principal, ordenacao, cep, logradouro, numero,
    bairroDistrito, idMunicipio, dataInclusao, dataAlteracao)
    VALUES ('1000', '100', 1, 1, 1, 1310100, 'Avenida Paulista', '1000', 'Bela Vista', '3550308', '2026-01-05 09:00:00', '2026-01-05 09:00:00');

-- An order of representative 10 for customer 200 lets its user see that customer too.
INSERT INTO ADDVWPEDIDOS (idCliente, idRepresentante) VALUES ('200', '10');

INSERT INTO ADDVWTITULOS (idTitulo, idEstabelecimento, idCliente, documento, parcela, dataEmissao, dataVencimento,
    valorSaldo, dataInclusao, dataAlteracao)
    VALUES ('5000', '1', '100', 'NF-1234', '1', '2026-02-01 00:00:00', '2026-03-03 00:00:00', 1250.50, '2026-02-01 00:00:00', '2026-02-01 00:00:00');
