#!/usr/bin/env python3
"""Stand-in for the vendor's licence and support web services (SOAP 1.1), for runs and tests on 127.0.0.1.

It answers the requests of the proxies TrialActivation, Activation2 and ReportIssue (Engine):
- GetTrialKey, GetTrialKey2: refused (no key, errorCode 2 = ActivationResult.Refused);
- GetActivationExpiresKey: refused (no activation key, no licence key);
- ReleaseActivationKey: refused (2 = ActivationResult.Refused);
- SubmitNotRegistered4: stores the report in a new folder REPORTS_DIR/report-*/ (fields.json, and report.zip decoded from the
  base64 zipFile field when there is one) and answers success;
- anything else: a SOAP fault.
It never issues a key. Usage: python3 stubs/vendor_services.py PORT REPORTS_DIR   (PORT 0: a free port; the port in use is printed)
"""
import json
import os
import sys
import tempfile
import xml.etree.ElementTree as ET
from base64 import b64decode
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

SOAP = "http://schemas.xmlsoap.org/soap/envelope/"
NS = "http://tempuri.org/"
REFUSED = "2"

TRIAL_REFUSED = [("Result", ""), ("errorCode", REFUSED)]
ANSWERS = {
    "GetTrialKey": TRIAL_REFUSED,
    "GetTrialKey2": TRIAL_REFUSED,
    "GetActivationExpiresKey": [("Result", ""), ("licenseType", "0"), ("licenseKey", ""),
                                ("renewExpireDate", "0001-01-01T00:00:00"), ("restrictionValue1", "0"),
                                ("restrictionValue2", "0"), ("licenseExpireDate", None)],
    "ReleaseActivationKey": [("Result", REFUSED)],
    "SubmitNotRegistered4": [("Result", "true"), ("errorStatus", "0")],
}


def envelope(body):
    return ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s" '
            'xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance"><soap:Body>%s</soap:Body></soap:Envelope>'
            % (SOAP, body)).encode("utf-8")


def response(op, values):
    parts = []
    for name, value in values:
        name = op + name if name == "Result" else name
        parts.append('<%s xsi:nil="true" />' % name if value is None else "<%s>%s</%s>" % (name, value, name))
    return envelope('<%sResponse xmlns="%s">%s</%sResponse>' % (op, NS, "".join(parts), op))


class Handler(BaseHTTPRequestHandler):
    reports = None

    def do_POST(self):
        data = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        op = self.headers.get("SOAPAction", "").strip('"').rsplit("/", 1)[-1]
        if op not in ANSWERS:
            fault = "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>Unknown operation %s</faultstring></soap:Fault>" % op
            return self.answer(500, envelope(fault))
        if op == "SubmitNotRegistered4":
            self.store(ET.fromstring(data).find("{%s}Body/{%s}%s" % (SOAP, NS, op)))
        self.answer(200, response(op, ANSWERS[op]))

    def store(self, request):
        fields = {child.tag.split("}")[-1]: child.text or "" for child in request}
        folder = tempfile.mkdtemp(prefix="report-", dir=self.reports)
        zip_file = fields.pop("zipFile", "")
        if zip_file:
            with open(os.path.join(folder, "report.zip"), "wb") as f:
                f.write(b64decode(zip_file))
        with open(os.path.join(folder, "fields.json"), "w") as f:
            json.dump(fields, f, indent=1)

    def answer(self, status, body):
        self.send_response(status)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    Handler.reports = sys.argv[2]
    os.makedirs(Handler.reports, exist_ok=True)
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    print("listening on 127.0.0.1:%d" % server.server_port, flush=True)
    server.serve_forever()
