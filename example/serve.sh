#!/usr/bin/env bash
# Builds the library into the site's bin/ and serves the example site on 127.0.0.1:$PORT (8080 when
# unset) through nginx and Mono's FastCGI server (Debian's xsp4 does not start on Mono 6.8).
# Ctrl-C stops both. SITE_DIR serves another folder laid out like this one (the tests use it).
set -e
here=$(cd "$(dirname "$0")" && pwd)
site=$(cd "${SITE_DIR:-$here}" && pwd)
port=${PORT:-8080}
fcgi_port=$((port + 1))
dotnet build "$here/../src/ValdaRex.Web.UI.csproj" -o "$site/bin" -nologo -v q
work=$(mktemp -d)
cat > "$work/nginx.conf" <<EOF
daemon off;
pid $work/nginx.pid;
error_log stderr;
events {}
http {
    access_log off;
    client_body_temp_path $work/body;
    proxy_temp_path $work/proxy;
    fastcgi_temp_path $work/fastcgi;
    uwsgi_temp_path $work/uwsgi;
    scgi_temp_path $work/scgi;
    server {
        listen 127.0.0.1:$port;
        root $site;
        index Default.aspx;
        location / {
            fastcgi_pass 127.0.0.1:$fcgi_port;
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
        }
    }
}
EOF
fastcgi-mono-server4 /applications=/:"$site"/ /socket=tcp:127.0.0.1:$fcgi_port &
fcgi=$!
nginx -c "$work/nginx.conf" &
web=$!
trap 'kill $fcgi $web 2>/dev/null; wait; rm -rf "$work"' EXIT
trap 'exit 0' INT TERM
echo "Serving $site on http://127.0.0.1:$port/"
wait
