#!/usr/bin/env bash
# Builds the service, hosts it (fastcgi-mono-server4 behind nginx on loopback) and calls its jobs with SOAP 1.1.
cd "$(dirname "$0")/.." && dotnet build -v q || exit 1
fastcgi-mono-server4 /applications=/:src /socket=tcp:127.0.0.1:9000 & mono=$!
nginx -p "$PWD" -c nginx.conf -e stderr & web=$!
trap 'kill $mono $web; [ -f src/Web.config.bak ] && mv src/Web.config.bak src/Web.config' EXIT
passed=0 failed=0
soap() {
  curl -s -H 'Content-Type: text/xml' -H "SOAPAction: \"http://www.booking-services.example/$1\"" http://127.0.0.1:8080/Schedules.asmx -d \
    "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Header>$3</soap:Header><soap:Body><$1 xmlns=\"http://www.booking-services.example\">$2</$1></soap:Body></soap:Envelope>"
}
login() { echo "<Authenticator xmlns=\"http://www.booking-services.example\"><Username>$1</Username><Password>$2</Password></Authenticator>"; }
fields() { grep -oE "<($1)>[^<]*" | tr '\n' ' '; }
check() {
  if [ "$2" = "$3" ]; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL $1: got '$2', want '$3'"; fi
}
for _ in $(seq 60); do curl -sf -o /dev/null http://127.0.0.1:8080/Schedules.asmx?wsdl && break; sleep 1; done

check "GetSchedule L%" "$(soap GetSchedule '<Location>L%</Location>' | fields 'ScheduleID|Location')" \
  "<ScheduleID>1 <Location>London <ScheduleID>2 <Location>Leeds "
check "GetBooking Admin/Password" "$(soap GetBooking '<CustomerID>1</CustomerID>' "$(login Admin Password)" | fields 'BookingID|Name|Location')" \
  "<BookingID>1 <Name>Acme Ltd <Location>London <BookingID>2 <Name>Acme Ltd <Location>Manchester "
for bad in 'Admin x' 'admin Password'; do
  check "GetBooking $bad" "$(soap GetBooking '<CustomerID>1</CustomerID>' "$(login $bad)" | fields 'faultstring|BookingID')" \
    "<faultstring>System.Web.Services.Protocols.SoapHeaderException: invalid user "
done
sed -i.bak 's/value="Password"/value="Secret"/' src/Web.config && sleep 2
check "GetBooking Admin/Secret from Web.config" "$(soap GetBooking '<CustomerID>1</CustomerID>' "$(login Admin Secret)" | fields 'BookingID')" \
  "<BookingID>1 <BookingID>2 "
echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
