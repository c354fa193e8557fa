#!/usr/bin/env bash
# Hosts this site: fastcgi-mono-server4 behind nginx on 127.0.0.1:PORT (FastCGI on PORT+1).
# Runs until stopped, then stops both servers. Usage: run.sh PORT
set -euo pipefail
port=${1:?usage: run.sh PORT}
fcgi_port=$((port + 1))
site=$(cd "$(dirname "$0")" && pwd)
work=$(mktemp -d)
mkdir -p "$work/temp"
cat > "$work/nginx.conf" <<CONF
daemon off;
pid $work/nginx.pid;
error_log $work/error.log;
events {}
http {
	client_body_temp_path $work/temp;
	access_log off;
	server {
		listen 127.0.0.1:$port;
		underscores_in_headers on;
		location / {
			root $site;
			fastcgi_pass 127.0.0.1:$fcgi_port;
			include /etc/nginx/fastcgi_params;
			fastcgi_param PATH_INFO "";
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
		}
	}
}
CONF
fastcgi-mono-server4 /applications=/:"$site"/ /socket=tcp:127.0.0.1:$fcgi_port &
fcgi=$!
nginx -c "$work/nginx.conf" &
web=$!
trap 'kill $fcgi $web 2>/dev/null; wait; rm -rf "$work"' EXIT
trap 'exit 0' TERM INT
wait
