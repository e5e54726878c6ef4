#!/bin/bash
fastcgi-mono-server4 /applications=/:$PWD/src /socket=tcp:127.0.0.1:9000 &
nginx -p . -e stderr -c nginx.conf -g 'daemon off;' &
trap 'kill $(jobs -p)' EXIT
[ "$1" = test ] || { wait; exit; }
pass=0 fail=0
check() {
    url=$(curl -sLb '' --retry 9 --retry-connrefused -o /tmp/sina -w %{url_effective} "localhost:8080/SinaReturnUrl.aspx?ReturnUrl=$1")
    [ "$url" = "http://localhost:8080/$2" ] && pass=$((pass + 1)) || { fail=$((fail + 1)); echo "FAIL: $url"; }
}
check /default.aspx?a=1%26b=2 'default.aspx?a=1&b=2'
check http://127.0.0.1:8080/x default.aspx
echo "$pass passed, $fail failed"
[ $fail = 0 ]
