# Stand-in for the college's mail server (the SMTP host in appSettings "SmtpHost"): receives mail on localhost with STARTTLS into a Maildir.
# Usage: /usr/bin/python3 smtpd.py PORT MAILDIR CERTFILE KEYFILE   (runs until killed)
# Mono's SmtpClient with EnableSsl speaks TLS 1.0 only, so the context allows it; any login is accepted.
import os
import signal
import ssl
import sys

from aiosmtpd.controller import Controller
from aiosmtpd.handlers import Mailbox
from aiosmtpd.smtp import AuthResult

port, maildir, certfile, keyfile = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4]
for sub in ("tmp", "new", "cur"):  # Maildir only makes these itself when MAILDIR does not exist yet
    os.makedirs(os.path.join(maildir, sub), exist_ok=True)

context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.minimum_version = ssl.TLSVersion.TLSv1
context.set_ciphers("DEFAULT:@SECLEVEL=0")
context.load_cert_chain(certfile, keyfile)

controller = Controller(Mailbox(maildir), hostname="localhost", port=port, tls_context=context,
                        require_starttls=True, auth_require_tls=True,
                        authenticator=lambda server, session, envelope, mechanism, auth_data: AuthResult(success=True))
controller.start()
signal.sigwait({signal.SIGINT, signal.SIGTERM})
controller.stop()
