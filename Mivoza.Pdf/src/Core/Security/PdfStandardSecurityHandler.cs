/*
 * Derives and checks the keys of the PDF standard password security handler. Revisions with 40 to
 * 128 bit keys use MD5 and RC4, and 256-bit keys use SHA-2 hashing with AES rounds. CreateHandler
 * reads an encryption dictionary, picks an RC4 or AES subclass and fills in P, R, key size,
 * document ID and the supplied password. Create then tries that password first as the user
 * password and then as the owner password. Initialize fills the shared fields in a fixed order:
 * padded passwords, owner key, document key, user key. GetEncryptionDictionary writes the O, U and
 * P results back out.
 */
namespace Mivoza.Pdf.Core.Security
{
	using System;
	using System.IO;
	using System.Text;
    using NetStandard;
	public abstract class PdfStandardSecurityHandler : PdfSecurityHandler
	{
		private bool enableEncryptMetadata;
		private string userPassword;
		private string ownerPassword;
		private int keyBitSize;
		private int revision;
		private long permissionsValue;
		/// <summary>
		/// Document key of keyBitSize/8 bytes, set by CalculatKey and used by CalculateUserKey and
		/// GetObjectEncryptionKey.
		/// </summary>
		private byte[] calculatedKey;
		/// <summary>
		/// Per-object key length in bytes, set by Initialize and used to truncate the MD5 result in
		/// GetObjectEncryptionKey.
		/// </summary>
		private int objectKeyLength;
		internal MD5 mdMD5;
		/// <summary>
		/// Encoded user password bytes; AuthenticateOwner replaces them with the password recovered
		/// from the O entry without changing userPassword.
		/// </summary>
		private byte[] userPasswordBytes;
		/// <summary>
		/// Thirty-two bytes that fill out passwords shorter than 32 bytes; CalculateUserKey also
		/// hashes or encrypts them directly.
		/// </summary>
		private byte[] standardPadding = new byte[] { 0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08, 0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A };
		/// <summary>
		/// RC4 permutation shared by SetupRC4 and EncryptRC4, so SetupRC4 must run before each
		/// separate encryption.
		/// </summary>
		protected byte[] stateRC4 = new byte[256];
		/// <summary>
		/// Value of the O entry, 32 bytes, either derived from the owner password or copied from
		/// the document.
		/// </summary>
		protected byte[] ownerKey = new byte[32];
		private byte[] paddedOwnerPassword = new byte[32];
		/// <summary>
		/// Value of the U entry, 32 bytes; in the MD5 revisions other than 40-bit revision 2, only
		/// the first 16 bytes are derived.
		/// </summary>
		protected byte[] userKey = new byte[32];
		private byte[] paddedUserPassword = new byte[32];
	
		public PdfStandardSecurityHandler()
		{
			// All low 32 bits are set except bits 0 and 1, so every permission starts granted and
			// the Enable setters clear single bits.
			this.permissionsValue = 0xFFFFFFFCL;
			this.userPassword = null;
			this.ownerPassword = null;
			this.keyBitSize = 128;
			this.enableEncryptMetadata = true;
		}

		public bool EncryptMetadata
		{
			get
			{
				return this.enableEncryptMetadata;
			}
			set
			{
				this.enableEncryptMetadata = value;
				// Turning metadata encryption on raises a key size below 128 to 128; turning it
				// off leaves the size unchanged.
				if (this.enableEncryptMetadata)
				{
					if (this.keyBitSize < 128)
					{
						this.keyBitSize = 128;
					}
				}
			}
		}

		public string UserPassword
		{
			get
			{
				return this.userPassword;
			}
			set
			{
				this.userPassword = value;
				// The bytes are encoded here, at set time, because BuildPaddedUserPassword reads
				// only userPasswordBytes and never the string.
				this.userPasswordBytes = (this.userPassword == null) ? null : EncodingHelper.PasswordEncoding.GetBytes(this.userPassword);
			}
		}

		public string OwnerPassword
		{
			get
			{
				return this.ownerPassword;
			}
			set
			{
				// The owner password is encoded again by BuildPaddedOwnerPassword on each call,
				// not here.
				this.ownerPassword = value;
			}
		}

		public virtual int KeySize
		{
			get
			{
				return this.keyBitSize;
			}
			set
			{
				this.keyBitSize = value;
			}
		}

		/// <summary>
		/// The Enable setters are write-only and each toggles one P bit: 4 print, 8 change, 16
		/// extraction, 32 annotations, 256 form fill, 512 accessibility extraction, 1024 assembly.
		/// </summary>
		public bool EnablePrint
		{
			set
			{
				if (value)
				{
					this.permissionsValue |= 4L;
				}
				else
				{
					this.permissionsValue &= ~4L;
				}
			}
		}

		public bool EnableDocumentChange
		{
			set
			{
				if (value)
				{
					this.permissionsValue |= 8L;
				}
				else
				{
					this.permissionsValue &= ~8L;
				}
			}
		}

		public bool EnableAnnotationsAndFieldsEdit
		{
			set
			{
				if (value)
				{
					this.permissionsValue |= 32L;
				}
				else
				{
					this.permissionsValue &= ~32L;
				}
			}
		}

		public bool EnableFormsFill
		{
			set
			{
				if (value)
				{
					this.permissionsValue |= 256L;
				}
				else
				{
					this.permissionsValue &= ~256L;
				}
			}
		}

		public bool EnableDocumentAssembly
		{
			set
			{
				if (value)
				{
					this.permissionsValue |= 1024L;
				}
				else
				{
					this.permissionsValue &= ~1024L;
				}
			}
		}

		public bool EnableContentExtraction
		{
			set
			{
				if (value)
				{
					this.permissionsValue |= 16L;
				}
				else
				{
					this.permissionsValue &= ~16L;
				}
			}
		}

		public bool EnableContentExtractionForAccessibility
		{
			set
			{
				if (value)
				{
					this.permissionsValue |= 512L;
				}
				else
				{
					this.permissionsValue &= ~512L;
				}
			}
		}

		internal int Revision
		{
			get
			{
				return this.revision;
			}
			set
			{
				this.revision = value;
			}
		}

		internal long Permissions
		{
			get
			{
				return this.permissionsValue;
			}
			set
			{
				this.permissionsValue = value;
			}
		}

		/// <summary>
		/// Passing null makes CalculateOwnerKey derive O from the owner password instead of copying
		/// a stored one.
		/// </summary>
		internal override void InitializeKeys()
		{
			this.Initialize(null);
		}

		/// <summary>
		/// The order matters: CalculatKey hashes ownerKey, and CalculateUserKey encrypts with
		/// calculatedKey. A non-null ownerKeyValue is the document's stored O entry, which is
		/// copied instead of derived.
		/// </summary>
		internal virtual void Initialize(byte[] ownerKeyValue)
		{
			this.mdMD5 = new MD5();

			this.BuildPaddedUserPassword();
			this.BuildPaddedOwnerPassword();
			this.CalculateOwnerKey(ownerKeyValue);
			this.CalculatKey();
			this.CalculateUserKey();

			// Example: 40 bits gives 5 + 5 = 10 bytes, and 128 bits gives 16 bytes.
			if (this.keyBitSize == 128)
			{
				this.objectKeyLength = 16;
			}
			else
			{
				this.objectKeyLength = Math.Min((this.keyBitSize / 8) + 5, 16);
			}

		}

		private void BuildPaddedUserPassword()
		{
			// A null password and an empty one both give the plain 32-byte padding.
			if (this.userPasswordBytes == null)
			{
				Array.Copy(standardPadding, 0, paddedUserPassword, 0, 32);
			}
			else
			{
				// Passwords longer than 32 bytes are truncated to 32.
				Array.Copy(this.userPasswordBytes, 0, paddedUserPassword, 0, Math.Min(this.userPasswordBytes.Length, 32));

				if (this.userPasswordBytes.Length < 32)
				{
					Array.Copy(standardPadding, 0, paddedUserPassword, this.userPassword.Length, 32 - this.userPasswordBytes.Length);
				}
			}
			
		}

		private void BuildPaddedOwnerPassword()
		{
			byte[] ownerPasswordBytes = (this.ownerPassword == null) ? null : EncodingHelper.PasswordEncoding.GetBytes(this.ownerPassword);

			// A null or empty owner password falls back to the padding bytes alone.
			if ((ownerPasswordBytes == null) || (ownerPasswordBytes.Length == 0))
			{
				Array.Copy(standardPadding, 0, paddedOwnerPassword, 0, 32);
			}
			else
			{
				Array.Copy(ownerPasswordBytes, 0, paddedOwnerPassword, 0, Math.Min(ownerPasswordBytes.Length, 32));

				if (this.ownerPassword.Length < 32)
				{
					Array.Copy(standardPadding, 0, paddedOwnerPassword, this.ownerPassword.Length, 32 - this.ownerPassword.Length);
				}
			
			}
		}

		private void CalculatKey()
		{
			// Example: 128 bits gives 16 key bytes and 40 bits gives 5.
			int bytesCount = this.keyBitSize / 8;
			this.calculatedKey = new byte[bytesCount];

			MemoryStream ms = new MemoryStream();
			ms.Write(this.paddedUserPassword, 0, this.paddedUserPassword.Length);
			ms.Write(this.ownerKey, 0, this.ownerKey.Length);
			// P is written as four bytes, low byte first; 0xFFFFFFFC becomes FC FF FF FF.
			long localPermissions = Permissions;
			byte[] buffer = new byte[4] { (byte)localPermissions, (byte)(localPermissions >> 8), (byte)(localPermissions >> 16), (byte)(localPermissions >> 24) };
			ms.Write(buffer, 0, 4);

			if (this.documentID != null)
			{
				ms.Write(this.documentID, 0, this.documentID.Length);
			}

			// Four 0xFF bytes are added to the hash input only when metadata stays unencrypted.
			if (this.enableEncryptMetadata == false)
			{
				ms.WriteByte(0xFF);
				ms.WriteByte(0xFF);
				ms.WriteByte(0xFF);
				ms.WriteByte(0xFF);
			}

			byte[] hash = this.mdMD5.ComputeHash(ms.ToArray());

			// Every key size other than 40, and revision 3, adds 50 more MD5 rounds over the first
			// bytesCount bytes of the previous hash.
			if (this.keyBitSize != 40 || this.revision == 3)
			{
				for (int i = 0; i < 50; i++)
				{
					hash = this.mdMD5.ComputeHash(hash, 0, bytesCount);
					this.mdMD5.Initialize();
				}
			}

			Array.Copy(hash, 0, this.calculatedKey, 0, this.calculatedKey.Length);
		}

		private void CalculateOwnerKey(byte[] ownerKeyValue)
		{
			// Derives O: hash the padded owner password, then RC4-encrypt the padded user password
			// with the truncated hash.
			if (ownerKeyValue == null)
			{
				byte[] hash = this.mdMD5.ComputeHash(this.paddedOwnerPassword);

				if (this.keyBitSize != 40 || this.revision == 3)
				{
					for (int i = 0; i < 50; i++)
					{
						hash = this.mdMD5.ComputeHash(hash);
					}
				}

				byte[] key = new byte[this.keyBitSize / 8];
				Array.Copy(hash, 0, key, 0, key.Length);

				this.SetupRC4(key, 0, key.Length);
				this.EncryptRC4(this.paddedUserPassword, 0, this.ownerKey.Length, this.ownerKey);

				if (this.keyBitSize != 40 || this.revision == 3)
				{
					// Nineteen more RC4 passes follow, each keyed with the hash bytes XORed with
					// the pass number; for pass 3, key[j] = hash[j] ^ 3.
					for (int i = 1; i < 20; i++)
					{
						for (int j = 0; j < key.Length; j++)
						{
							key[j] = (byte)(hash[j] ^ i);
						}
					
						this.SetupRC4(key, 0, key.Length);
						this.EncryptRC4(this.ownerKey, 0, this.ownerKey.Length, this.ownerKey);	
					}
				}
			}
			else
			{
				Array.Copy(ownerKeyValue, 0, this.ownerKey, 0, this.ownerKey.Length);
			}
		}
		
		private void CalculateUserKey()
		{
			// Long form: MD5 of the padding plus the document ID gives 16 bytes. These are
			// RC4-encrypted with the document key and then through 19 XOR-keyed passes like the
			// owner key.
			if (this.keyBitSize != 40 || this.revision == 3)
			{
				MemoryStream ms = new MemoryStream();
				ms.Write(this.standardPadding, 0, this.standardPadding.Length);

				if (this.documentID != null)
				{
					ms.Write(this.documentID, 0, this.documentID.Length);
				}

				byte[] hash = this.mdMD5.ComputeHash(ms.ToArray());
				Array.Copy(hash, 0, this.userKey, 0, 16);

				this.SetupRC4(this.calculatedKey, 0, this.calculatedKey.Length);
				this.EncryptRC4(this.userKey, 0, this.userKey.Length, this.userKey);

				for (int i = 1; i < 20; i++)
				{
					for (int j = 0; j < this.calculatedKey.Length; j++)
					{
						hash[j] = (byte)(this.calculatedKey[j] ^ i);
					}

					// hash is reused as the buffer for the XOR key, and only calculatedKey.Length
					// of its bytes feed RC4.
					this.SetupRC4(hash, 0, this.calculatedKey.Length);
					this.EncryptRC4(this.userKey, 0, 16, this.userKey);
				}

				// the last 16 bytes are arbitrary padding
				Random random = new Random();
				// Authenticate compares only the first 16 bytes in this branch, so these random
				// bytes do not affect verification.
				for (int i = 16; i < 32; i++)
				{
					this.userKey[i] = (byte)random.Next(256);
				}
			}
			else
			{
				// Short form for 40-bit revision 2: U is the 32 padding bytes RC4-encrypted with
				// the document key.
				this.SetupRC4(this.calculatedKey, 0, this.calculatedKey.Length);
				this.EncryptRC4(this.standardPadding, 0, this.standardPadding.Length, this.userKey);
			}
		}

		/// <summary>
		/// The input is the document key, the low three bytes of the object number, the low two
		/// bytes of the generation and an optional salt. For object 0x012345 with generation 0, the
		/// bytes are 45 23 01 00 00. The MD5 result is cut to objectKeyLength, so Initialize must
		/// run first.
		/// </summary>
		protected byte[] GetObjectEncryptionKey(int objectID, int generationNumber, byte[] salt)
		{
			byte[] objectBytes = new byte[5] { (byte)objectID, (byte)(objectID >> 8), (byte)(objectID >> 16), (byte)generationNumber, (byte)(generationNumber >> 8) };

			MemoryStream ms = new MemoryStream();
			ms.Write(this.calculatedKey, 0, this.calculatedKey.Length);
			ms.Write(objectBytes, 0, objectBytes.Length);

			if (salt != null)
			{
				ms.Write(salt, 0, salt.Length);
			}

			byte[] hash = this.mdMD5.ComputeHash(ms.ToArray());
			byte[] key = new byte[this.objectKeyLength];
			Array.Copy(hash, 0, key, 0, this.objectKeyLength);

			return key;
		}

		protected void SetupRC4(byte[] key, int offset, int length)
		{
			int keyIndex = 0;
			int j = 0;

			for (int i = 0; i < 256; i++)
			{
				this.stateRC4[i] = (byte)i;
			}

			for (int i = 0; i < 256; i++)
			{
				j = (key[keyIndex + offset] + this.stateRC4[i] + j) & 0xFF;

				byte temp = this.stateRC4[i];
				this.stateRC4[i] = this.stateRC4[j];
				this.stateRC4[j] = temp;

				keyIndex = (keyIndex + 1) % length;
			}
		}

		/// <summary>
		/// The keystream indices restart at 0, but the permutation carries on from its current
		/// state. Each output byte goes to dataOut[i - offset], so with offset 0 dataIn and dataOut
		/// may be the same array. Encrypting and decrypting are the same operation.
		/// </summary>
		protected void EncryptRC4(byte[] dataIn, int offset, int length, byte[] dataOut)
		{
			length += offset;
			int x = 0;
			int y = 0;

			for (int i = offset; i < length; i++)
			{
				x = (x + 1) & 0xFF;
				y = (this.stateRC4[x] + y) & 0xFF;

				byte temp = this.stateRC4[x];
				this.stateRC4[x] = this.stateRC4[y];
				this.stateRC4[y] = temp;

				dataOut[i - offset] = (byte)(dataIn[i] ^ this.stateRC4[(this.stateRC4[x] + this.stateRC4[y]) & 0xFF]);
			}
		}

		internal bool Authenticate(byte[] userEntry, byte[] ownerEntry)
		{
			bool result = true;
		
			// For 256-bit keys, bytes 32 to 39 of U are the validation salt. The check hashes the
			// password, cut to 127 bytes, plus that salt with SHA-256 and compares the result with
			// the first 32 bytes of U.
			if (this.keyBitSize == 256)
			{

				byte[] uvs = new byte[8];
				byte[] uks = new byte[8];

				Array.Copy(userEntry, 32, uvs, 0, 8);
				Array.Copy(userEntry, 40, uks, 0, 8);
	
				// A null user password is treated as the empty string.
				string passwordString = PasswordHelper.ConvertToUTF8PasswordString(this.userPassword == null ? "" : this.userPassword);

				byte[] passwordBytes = UTF8Encoding.UTF8.GetBytes(passwordString);

				int passwordLength = (passwordBytes.Length > 127) ? 127 : passwordBytes.Length;

				byte[] temp = new byte[passwordLength + 8];

				Array.Copy(passwordBytes, 0, temp, 0, passwordLength);

				Array.Copy(uvs, 0, temp, passwordLength, 8);

				SHA256Hash hash = new SHA256Hash();
				byte[] hashValue = hash.ComputeHash(temp);

				if (this.revision == 6)
				{
					// Revision 6 also feeds the 127-byte-truncated password into
					// ComputeStrongHash; a 130-byte password contributes only its first 127 bytes.
					if (passwordLength < passwordBytes.Length)
					{
						byte[] validationHashData = new byte[passwordLength];
						System.Buffer.BlockCopy(passwordBytes, 0, validationHashData, 0, passwordLength);

						passwordBytes = validationHashData;
					}

					hashValue = ComputeStrongHash(passwordBytes, hashValue, null);
				}

				for (int i = 0; i < 32; i++)
				{
					if (userEntry[i] != hashValue[i])
					{
						result = false;
						break;
					}
				}
			}
			else
			{
				// Rebuilding with the stored O makes the document key match the file's. The keys
				// left in the fields are then reused for later object keys.
				this.Initialize(ownerEntry);

				// Revision 3 and non-40-bit keys compare 16 bytes of U, because the rest is random
				// padding; 40-bit revision 2 compares all 32.
				int validationByteCount = (this.keyBitSize != 40 || revision == 3) ? 16 : 32;

				for (int i = 0; i < validationByteCount; i++)
				{
					if (userEntry[i] != this.userKey[i])
					{
						result = false;
						break;
					}
				}
			}

			return result;
		}

		internal bool AuthenticateOwner(byte[] userEntry, byte[] ownerEntry)
		{
			// For 256-bit keys, the owner salt is bytes 32 to 39 of O. The hash covers the
			// password, the salt and the first 48 bytes of U, and the result must equal the first
			// 32 bytes of O.
			if (this.keyBitSize == 256)
			{
				byte[] uvs = new byte[8];
				byte[] uks = new byte[8];

				Array.Copy(ownerEntry, 32, uvs, 0, 8);
				Array.Copy(ownerEntry, 40, uks, 0, 8);

				string passwordString = PasswordHelper.ConvertToUTF8PasswordString(this.ownerPassword == null ? "" : this.ownerPassword);

				byte[] passwordBytes = UTF8Encoding.UTF8.GetBytes(passwordString);

				int passwordLength = (passwordBytes.Length > 127) ? 127 : passwordBytes.Length;

				int inputLength = passwordLength + 8 + 48;
				byte[] input = new byte[inputLength];

				Array.Copy(passwordBytes, 0, input, 0, passwordLength);

				Array.Copy(uvs, 0, input, passwordLength, 8);

				Array.Copy(userEntry, 0, input, passwordLength + 8, 48);

				SHA256Hash hash = new SHA256Hash();
				byte[] hashValue = hash.ComputeHash(input);

				if (this.revision == 6)
				{
					if (userEntry.Length > 48)
					{
						byte[] intermediateKey = new byte[48];
						System.Buffer.BlockCopy(userEntry, 0, intermediateKey, 0, 48);

						userEntry = intermediateKey;
					}

					if (passwordLength < passwordBytes.Length)
					{
						byte[] validationHashData = new byte[passwordLength];
						System.Buffer.BlockCopy(passwordBytes, 0, validationHashData, 0, passwordLength);

						passwordBytes = validationHashData;
					}

					hashValue = ComputeStrongHash(passwordBytes, hashValue, userEntry);
				}

				bool result = true;

				for (int i = 0; i < 32; i++)
				{
					if (ownerEntry[i] != hashValue[i])
					{
						result = false;
						break;
					}
				}

				return result;
			}
			else
			{
				// Other key sizes recover the user password by decrypting O with a key derived
				// from the owner password, then pass that on to Authenticate.
				this.mdMD5 = new MD5();
				this.BuildPaddedUserPassword();
				this.BuildPaddedOwnerPassword();
				byte[] hash = this.mdMD5.ComputeHash(this.paddedOwnerPassword);

				if (this.keyBitSize != 40 || this.revision == 3)
				{
					for (int i = 0; i < 50; i++)
					{
						hash = mdMD5.ComputeHash(hash);
					}
				}


				byte[] objectKey = new byte[this.keyBitSize / 8];
				Array.Copy(hash, 0, objectKey, 0, objectKey.Length);

				byte[] decryptedPassword = new byte[32];
			
				if (this.keyBitSize == 40 && this.revision != 3)
				{
					SetupRC4(objectKey, 0, objectKey.Length);
	
					this.EncryptRC4(ownerEntry, 0, decryptedPassword.Length, decryptedPassword);
				}
				else
				{
					Array.Copy(ownerEntry, 0, decryptedPassword, 0, decryptedPassword.Length);

					// The passes are undone in reverse, 19 down to 0, since each RC4 pass is its
					// own inverse; pass 0 uses the hash itself, because XOR with 0 leaves it
					// unchanged.
					for (int recordCount = 19; recordCount >= 0; recordCount--)
					{
						for (int i = 0; i < objectKey.Length; i++)
						{
							objectKey[i] = (byte)(hash[i] ^ recordCount);
						}

						// the algorithm is reversed using XOR'ed key
						SetupRC4(objectKey, 0, objectKey.Length);
						EncryptRC4(decryptedPassword, 0, decryptedPassword.Length, decryptedPassword);
					}
				
				}

				// set password converted from the owner to the user
				this.userPasswordBytes = decryptedPassword;

				// The decrypted value is 32 bytes, so BuildPaddedUserPassword appends no padding
				// when Authenticate rebuilds the keys.
				return this.Authenticate(userEntry, ownerEntry);
			}
		}

		/// <summary>
		/// Each round repeats password, k and u 64 times and AES-CBC encrypts the result, with key
		/// k[0..15] and IV k[16..31], into e. The sum of e's first 16 bytes mod 3 picks SHA-256,
		/// SHA-384 or SHA-512 to produce the next k; a sum of 1000 gives 1, so SHA-384.
		/// </summary>
		protected byte[] ComputeStrongHash(byte[] password, byte[] k, byte[] u)
		{
			HashAlgorithm[] hashAlgColl = new HashAlgorithm[3];
			hashAlgColl[0] = new SHA256Hash();
			hashAlgColl[1] = new SHA512Hash(384);
			hashAlgColl[2] = new SHA512Hash(512);

			// Sixty-four copies of at most 127 + 64 + 48 bytes come to 15296 bytes, well within
			// 65536.
			byte[] buffer = new byte[65536];

			byte[] key = new byte[16];
			byte[] iv = new byte[16];

			int tempOffset = 0;
			int eLength = 1;
			byte[] e = new byte[65536];

			// At least 64 rounds run; after that the loop stops once the last byte of e is no
			// greater than roundCounter - 32.
			for (int roundCounter = 0; roundCounter < 64 || (roundCounter - 32) < e[eLength - 1]; roundCounter++)
			{
				tempOffset = 0;

				for (int j = 0; j < 64; j++) // copy K0 64 times
				{
					System.Buffer.BlockCopy(password, 0, buffer, tempOffset, password.Length);
					tempOffset += password.Length;

					System.Buffer.BlockCopy(k, 0, buffer, tempOffset, k.Length);
					tempOffset += k.Length;

					if (u != null)
					{
						System.Buffer.BlockCopy(u, 0, buffer, tempOffset, u.Length);
						tempOffset += u.Length;
					}
				}

				// Because there are 64 repetitions, eLength is a multiple of 64, so the AES loop
				// below encrypts whole 16-byte blocks.
				eLength = tempOffset;

				// AES with k0 128-bit key and 128-bit CBC
				System.Buffer.BlockCopy(k, 0, key, 0, 16);
				System.Buffer.BlockCopy(k, 16, iv, 0, 16);

				AESSymmetricKey aes = new AESSymmetricKey();
				aes.LoadKey(true, iv, key);

				tempOffset = 0;

				// create K1 - the cipher of k0.
				while (tempOffset < eLength)
				{
					int encryptedCount = aes.Encrypt(buffer, tempOffset, e, tempOffset);
					
					tempOffset += 16;
				}

				// plan to use the first 16 bytes of e as an unsigned integer modulo 3
				int div3Count = 0;

				for (int i = 0; i < 16; i++)
				{
					div3Count += (e[i] & 0xFF);
				}

				div3Count %= 3;

				// the next round's k will be the hash of K1 mod 3
				k = hashAlgColl[div3Count].ComputeHash(e, 0, eLength);
			}

			// trim the key to 256 bits
			if (k.Length > 32)
			{
				byte[] temp = new byte[32];
				System.Buffer.BlockCopy(k, 0, temp, 0, 32);
				k = temp;
			}

			return k;
		}

		internal override byte[] Encrypt(byte[] data, int objectID, int generationNumber)
		{
			return data;
		}

		internal override byte[] Decrypt(byte[] data, int objectNumber, int generationNumber)
		{
			return data;
		}

		internal override Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer GetEncryptionDictionary()
		{
			Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer encryptionDictionary = new Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer();
			encryptionDictionary[PdfNames.Filter] = PdfNames.Standard;
			encryptionDictionary[PdfNames.Length] = new Mivoza.Pdf.Core.Cos.PdfCosNumber(this.keyBitSize);

			encryptionDictionary[PdfNames.O] = new Mivoza.Pdf.Core.Cos.PdfCosString(this.ownerKey);
			encryptionDictionary[PdfNames.U] = new Mivoza.Pdf.Core.Cos.PdfCosString(this.userKey);
			// P is cast to int, so 0xFFFFFFFC is written as -4.
			encryptionDictionary[PdfNames.P] = new Mivoza.Pdf.Core.Cos.PdfCosNumber((int)this.Permissions);
			
			return encryptionDictionary;
		}

		/// <summary>
		/// A null dictionary gives a NullSecurityHandler. Otherwise the one password is tried as
		/// user password and then as owner password, and a PdfInvalidPasswordException is thrown if
		/// both fail.
		/// </summary>
		internal static PdfSecurityHandler Create(Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer encryption, byte[] documentID, string password)
		{
			if (encryption == null)
			{
				return new NullSecurityHandler();
			}

			byte[] userEntry;
			byte[] ownerEntry;
			byte[] userEncryptionKey;
			byte[] ownerEncryptionKey;
			byte[] encryptedPermissions;

			PdfStandardSecurityHandler result = CreateHandler(encryption, documentID, password, out userEntry, out ownerEntry, out userEncryptionKey, out ownerEncryptionKey, out encryptedPermissions);

			bool userAuthenticated = result.Authenticate(userEntry, ownerEntry);

			if (userAuthenticated == false)
			{
				if (result.AuthenticateOwner(userEntry, ownerEntry) == false)
				{
					throw new Mivoza.Pdf.Core.Exceptions.PdfInvalidPasswordException("Can not decrypt pdf file. Invalid password."); 
				}
			}

			// For 256-bit keys, the AES handler also receives which check succeeded and the UE, OE
			// and Perms entries.
			if (result.KeySize == 256)
			{
				(result as PdfAesSecurityHandler).RebuildCommand(userAuthenticated, userEntry, userEncryptionKey, ownerEntry, ownerEncryptionKey, encryptedPermissions);
			}

			return result;
		}

		internal static PdfStandardSecurityHandler CreateHandler(Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer encryption, byte[] documentID, string password, out byte[] userEntry, out byte[] ownerEntry, out byte[] userEncryptionKey, out byte[] ownerEncryptionKey, out byte[] encryptedPermissions)
		{
			string filter = encryption.GetKeyValueAsString("/Filter", "");

			if (filter != "/Standard")
			{
				throw new Mivoza.Pdf.Core.Exceptions.PdfEncryptionException("Unknown encryption filter.");
			}

			// Only the seven V/R pairs listed are accepted; a missing V or R reads as -1 and is
			// rejected.
			int version = encryption.GetKeyValueAsInt("/V", -1);
			int revision = encryption.GetKeyValueAsInt("/R", -1);

			if (((version == 1 && revision == 2) ||
				 (version == 1 && revision == 3) ||
				 (version == 2 && revision == 3) ||
				 (version == 2 && revision == 2) ||
				 (version == 5 && revision == 5) ||
				 (version == 5 && revision == 6) ||
				 (version == 4 && revision == 4)) == false)
			{
				throw new Mivoza.Pdf.Core.Exceptions.PdfEncryptionException("Unknown encryption algorithm.");
			}
			
			// P is read as a double before conversion, so a value written either signed or
			// unsigned is accepted.
			long permissions = (long)encryption.GetKeyValueAsDouble("/P", -1);
			// /Length is optional: when it is absent, version 2 keys are 40 bits and version 4 keys
			// 128 bits.
			int length = encryption.GetKeyValueAsInt("/Length", version == 4 ? 128 : 40);

			userEntry = encryption.GetKeyValueAsBytes("/U", null);

			if (userEntry == null)
			{
				throw new Mivoza.Pdf.Core.Exceptions.PdfEncryptionException("/U key is mising.");
			}

			ownerEntry = encryption.GetKeyValueAsBytes("/O", null);

			if (ownerEntry == null)
			{
				throw new Mivoza.Pdf.Core.Exceptions.PdfEncryptionException("/O key is missing.");
			}

			userEncryptionKey = encryption.GetKeyValueAsBytes("/UE", null);
			ownerEncryptionKey = encryption.GetKeyValueAsBytes("/OE", null);
			encryptedPermissions = encryption.GetKeyValueAsBytes("/Perms", null);
		
			PdfStandardSecurityHandler result = null;

			// Versions 4 and 5 look up the crypt filter named by StmF in CF. AESV2 or AESV3
			// selects the AES handler and any other method selects RC4; if no filter is found, an
			// exception is thrown.
			if ((revision == 4 && version == 4) ||
				(revision == 6 && version == 5) ||
				(revision == 5 && version == 5))
			{
				string streamFilterName = encryption.GetKeyValueAsString("/StmF", "");

				Mivoza.Pdf.Core.Cos.PdfCosDictionary cryptFilters = encryption[PdfNames.CF] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;

				if (cryptFilters != null)
				{
					Mivoza.Pdf.Core.Cos.PdfCosDictionary cryptFilter = cryptFilters[streamFilterName] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;

					if (cryptFilter != null)
					{
						string cryptFilterMethod = cryptFilter.GetKeyValueAsString("/CFM", "");

						if (cryptFilterMethod == "/AESV2" || cryptFilterMethod == "/AESV3")
						{
							result = new PdfAesSecurityHandler();

							if (revision == 6)
							{
								(result as PdfAesSecurityHandler).UseEnhancedPasswordValidation = true;
							}
						}
						else
						{
							result = new PdfRc4SecurityHandler();
						}
					}
				}

				if (result == null)
				{
					throw new Mivoza.Pdf.Core.Exceptions.PdfEncryptionException("Unknown encryption algorithm.");
				}

				result.EncryptMetadata = encryption.GetKeyValueAsBool("/EncryptMetadata", true);


			}
			else
			{
				result = new PdfRc4SecurityHandler();
			}

			result.Permissions = permissions;
			result.Revision = revision;
			result.UserPassword = password;
			// The same password is stored as both user and owner password so that Create can try
			// either check.
			result.OwnerPassword = password;
			result.DocumentId = documentID;

			// Version 1 always uses 40-bit keys, whatever Length says.
			if (version == 1)
			{
				result.KeySize = 40;
			}
			else
			{
				result.KeySize = length;
			}

			int requiredUserEntryLength;
			int requiredOwnerEntryLength;

			// These minimum lengths cover the highest indexes Authenticate and AuthenticateOwner
			// read: 48 bytes each for 256-bit keys, and otherwise 16 or 32 for U and 32 for O.
			if (result.KeySize == 256)
			{
				requiredUserEntryLength = 48;
				requiredOwnerEntryLength = 48;
			}
			else
			{
				requiredUserEntryLength = (result.KeySize != 40 || revision == 3) ? 16 : 32;
				requiredOwnerEntryLength = 32;
			}

			if (userEntry.Length < requiredUserEntryLength)
			{
				throw new Mivoza.Pdf.Core.Exceptions.PdfEncryptionException("/U key is too short.");
			}

			if (ownerEntry.Length < requiredOwnerEntryLength)
			{
				throw new Mivoza.Pdf.Core.Exceptions.PdfEncryptionException("/O key is too short.");
			}

			return result;
		}
	}
}
