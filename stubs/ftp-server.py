# Stand-in for the FTP server in runs and tests: Debian's pyftpdlib serving ROOT on 127.0.0.1 with full rights.
# Start: /usr/bin/python3 stubs/ftp-server.py PORT ROOT USER PASSWORD
# Mono's FtpWebRequest sends SIZE before any TYPE I, and pyftpdlib answers SIZE in ASCII mode with 550,
# so each login starts in binary type.
import sys

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer


class BinaryHandler(FTPHandler):
    def on_login(self, username):
        self._current_type = 'i'


port, root, user, password = sys.argv[1:5]
BinaryHandler.authorizer = DummyAuthorizer()
BinaryHandler.authorizer.add_user(user, password, root, perm='elradfmwMT')
FTPServer(('127.0.0.1', int(port)), BinaryHandler).serve_forever()
