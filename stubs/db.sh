#!/usr/bin/env bash
# Stands in for the host's SQL Server: installs MariaDB (Debian's mariadb-server) when it is missing, starts it
# with names that ignore case as SQL Server's do, creates the database weltetra and its user, loads schema.sql.
# Running it again does no harm.
set -euo pipefail
cd "$(dirname "$0")"
if [ ! -x /usr/sbin/mariadbd ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
printf '[mysqld]\nlower-case-table-names=1\n' > /etc/mysql/mariadb.conf.d/99-weltetra.cnf
if ! mariadb-admin ping >/dev/null 2>&1; then
  service mariadb start
fi
mariadb -e "CREATE DATABASE IF NOT EXISTS weltetra CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'weltetra'@'localhost' IDENTIFIED BY 'weltetra';
GRANT ALL ON weltetra.* TO 'weltetra'@'localhost';"
mariadb weltetra < schema.sql
