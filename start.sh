#!/usr/bin/env bash
# 启动邮件中心：需要时构建，缺少时由结构文件建立数据库，
# 启动 fastcgi-mono-server4（站点在 /，授权服务替身在 /LicenseWebService），前面是 nginx（127.0.0.1:8080）。
# Ctrl+C 结束时停止它启动的进程。
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
site="$here/src"
run="$here/.run"
mkdir -p "$run" "$site/App_Data" "$site/SystemFrameWorkV3/UploadFiles"

if [ ! -f "$site/bin/MailServer.dll" ] || [ -n "$(find "$site" "$here/stubs" -name '*.cs' -newer "$site/bin/MailServer.dll" -not -path '*/obj/*' | head -n 1)" ]; then
    dotnet build "$site/MailServer.csproj" -nologo -v q
fi
[ -f "$site/App_Data/ApplicationSetting.db" ] || sqlite3 "$site/App_Data/ApplicationSetting.db" < "$site/App_Data/ApplicationSetting.sql"
[ -f "$site/App_Data/CRM.db" ] || sqlite3 "$site/App_Data/CRM.db" < "$here/stubs/CRM.sql"

# 不监视文件：Mono 在 web.config 变动时重载应用程序域，正在处理的请求（如授权更新服务）得不到回答，重载后调用 WCF 服务还会使进程崩溃
export MONO_IOMAP=all MONO_MANAGED_WATCHER=disabled
fastcgi-mono-server4 "/applications=/:$site/,/LicenseWebService:$here/stubs/LicenseServer/" /socket=tcp:127.0.0.1:9000 > "$run/fastcgi.log" 2>&1 &
fastcgi=$!
sed "s#@SITE@#$site#g; s#@RUN@#$run#g" "$here/nginx.conf" > "$run/nginx.conf"
nginx -c "$run/nginx.conf" -p "$run" -g 'daemon off;' &
web=$!
trap 'kill $web $fastcgi 2>/dev/null || true' EXIT INT TERM

echo "邮件中心： http://127.0.0.1:8080/"
wait
