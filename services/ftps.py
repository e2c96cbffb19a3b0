# The levels FTP server, with TLS (explicit FTPS) for the clients that ask for it.
# Usage: ftps.py ADDRESS USER PASSWORD ROOT CERTFILE KEYFILE
import sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import TLS_FTPHandler
from pyftpdlib.servers import FTPServer

address, user, password, root, certfile, keyfile = sys.argv[1:7]
authorizer = DummyAuthorizer()
authorizer.add_user(user, password, root, perm="elradfmwMT")
TLS_FTPHandler.authorizer = authorizer
TLS_FTPHandler.certfile = certfile
TLS_FTPHandler.keyfile = keyfile
FTPServer((address, 21), TLS_FTPHandler).serve_forever()
