#!/usr/bin/env bash
# 网站的启动和测试:
#   ./run.sh start   安装缺少的软件,构建,启动 PostgreSQL、SQL Server 替身、fastcgi-mono-server4 和 nginx,
#                    在 http://127.0.0.1:$SITE_PORT/ 上服务 welrevanTALDAFEN/src,Ctrl+C 停止全部
#   ./run.sh test    同样启动一份网站副本(.run/test-site,数据库 taldafen_test,端口 $TEST_PORT),运行 tests/ 下的测试后全部停止
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
SITE_PORT=${SITE_PORT:-8080}
TEST_PORT=${TEST_PORT:-8081}
SQLSERVER_PORT=${SQLSERVER_PORT:-14330}
# MONO_MANAGED_WATCHER=disabled: Mono 重启应用时若 web.config 接连改动会丢失请求(504),程序自己读写 web.config,不需要监视
export MONO_IOMAP=all MONO_MANAGED_WATCHER=disabled SQLSERVER_PORT DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
RUN=$ROOT/.run
mkdir -p "$RUN"
PIDS=()

install_missing() {
  local missing=""
  for p in mono-complete mono-fastcgi-server4 nginx postgresql; do
    dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
  done
  if [ -n "$missing" ]; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q $missing
  fi
}

wait_port() {
  for _ in $(seq 1 120); do
    (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
    sleep 0.5
  done
  echo "port $1 did not open" >&2
  return 1
}

start_postgres() {
  local ver
  ver=$(ls /etc/postgresql | sort -n | tail -1)
  pg_lsclusters -h | grep -q "^$ver main .* online" || pg_ctlcluster "$ver" main start
  su postgres -c "psql -tAc \"select 1 from pg_roles where rolname='root'\"" | grep -q 1 || su postgres -c "createuser -s root"
}

create_db() {
  psql -d postgres -tAc "select 1 from pg_database where datname='$1'" | grep -q 1 || createdb "$1"
}

build() {
  dotnet build -nologo -v q welrevanTALDAFEN/welrevanTALDAFEN.csproj
  dotnet build -nologo -v q stubs/sqlserver/sqlserver.csproj -o "$RUN/sqlserver"
}

start_stub() {
  if ! (exec 3<>"/dev/tcp/127.0.0.1/$SQLSERVER_PORT") 2>/dev/null; then
    dotnet "$RUN/sqlserver/sqlserver.dll" >"$RUN/sqlserver.log" 2>&1 &
    PIDS+=($!)
    wait_port "$SQLSERVER_PORT"
  fi
}

# $1 网站目录 $2 端口 $3 名称
start_site() {
  local fcgi=$(( $2 + 1000 ))
  fastcgi-mono-server4 /applications=/:"$1" /socket=tcp:127.0.0.1:$fcgi >"$RUN/$3-fastcgi.log" 2>&1 &
  PIDS+=($!)
  cat >"$RUN/$3-nginx.conf" <<EOF
pid $RUN/$3-nginx.pid;
error_log $RUN/$3-nginx-error.log;
events {}
http {
  access_log off;
  client_max_body_size 20m;
  server {
    listen 127.0.0.1:$2;
    root $1;
    location / {
      include /etc/nginx/fastcgi.conf;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$fcgi;
    }
  }
}
EOF
  nginx -c "$RUN/$3-nginx.conf" -g "daemon off;" &
  PIDS+=($!)
  wait_port "$fcgi"
  wait_port "$2"
}

stop_all() {
  for p in "${PIDS[@]}"; do kill "$p" 2>/dev/null || true; done
  wait 2>/dev/null || true
}
trap stop_all EXIT
trap 'exit 130' INT TERM

case "${1:-}" in
  start)
    install_missing
    start_postgres
    create_db taldafen
    build
    start_stub
    start_site "$ROOT/welrevanTALDAFEN/src" "$SITE_PORT" site
    echo "site: http://127.0.0.1:$SITE_PORT/aspx/index.aspx  (Ctrl+C stops it)"
    wait
    ;;
  test)
    install_missing
    start_postgres
    dropdb --if-exists --force taldafen_test
    createdb taldafen_test
    build
    start_stub
    rm -rf "$RUN/test-site"
    mkdir -p "$RUN/test-site"
    # 只复制项目的文件和 bin,不带运行时留下的上传、采集任务和安装锁文件
    (cd welrevanTALDAFEN/src && { git ls-files -co --exclude-standard .; echo bin; } | tar -cf - -T -) | tar -xf - -C "$RUN/test-site"
    sed -i 's/database=taldafen;/database=taldafen_test;/' "$RUN/test-site/web.config"
    start_site "$RUN/test-site" "$TEST_PORT" test
    status=0
    SITE_URL="http://127.0.0.1:$TEST_PORT" SITE_DIR="$RUN/test-site" dotnet test tests/welrevan.Tests/welrevan.Tests.csproj | tee "$RUN/test.log" || status=$?
    sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\).*/\2 passed, \1 failed/p' "$RUN/test.log" | tail -1
    exit $status
    ;;
  *)
    echo "usage: ./run.sh start|test" >&2
    exit 2
    ;;
esac
