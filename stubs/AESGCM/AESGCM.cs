// Replacement for the AESGCM string-encryption helper (namespace Encryption): AES-256-GCM from the BCL
// with a key derived from the password by PBKDF2-SHA256 and a random salt.
// Output: base64( salt(16) | nonce(12) | ciphertext | tag(16) ).
// A password shorter than 12 characters throws ArgumentException and text that is not base64 throws
// FormatException (LoginManager catches both and keeps the stored text); a wrong password or a damaged
// message decrypts to null.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Encryption
{
	public static class AESGCM
	{
		const int SaltBytes = 16;
		const int NonceBytes = 12;
		const int TagBytes = 16;
		const int KeyBytes = 32;
		const int Iterations = 10000;
		public const int MinPasswordLength = 12;

		public static string SimpleEncryptWithPassword(string secretMessage, string password)
		{
			if (string.IsNullOrEmpty(secretMessage)) throw new ArgumentException("Secret message required", "secretMessage");
			checkPassword(password);

			byte[] salt = RandomNumberGenerator.GetBytes(SaltBytes);
			byte[] nonce = RandomNumberGenerator.GetBytes(NonceBytes);
			byte[] plain = Encoding.UTF8.GetBytes(secretMessage);
			byte[] output = new byte[SaltBytes + NonceBytes + plain.Length + TagBytes];
			Buffer.BlockCopy(salt, 0, output, 0, SaltBytes);
			Buffer.BlockCopy(nonce, 0, output, SaltBytes, NonceBytes);

			using (AesGcm aes = new AesGcm(deriveKey(password, salt), TagBytes))
			{
				aes.Encrypt(nonce, plain,
					new Span<byte>(output, SaltBytes + NonceBytes, plain.Length),
					new Span<byte>(output, SaltBytes + NonceBytes + plain.Length, TagBytes));
			}
			return Convert.ToBase64String(output);
		}

		public static string SimpleDecryptWithPassword(string encryptedMessage, string password)
		{
			if (string.IsNullOrEmpty(encryptedMessage)) throw new ArgumentException("Encrypted message required", "encryptedMessage");
			checkPassword(password);

			byte[] input = Convert.FromBase64String(encryptedMessage);
			int cipherLength = input.Length - SaltBytes - NonceBytes - TagBytes;
			if (cipherLength < 0) return null;

			byte[] salt = new byte[SaltBytes];
			Buffer.BlockCopy(input, 0, salt, 0, SaltBytes);
			byte[] plain = new byte[cipherLength];
			try
			{
				using (AesGcm aes = new AesGcm(deriveKey(password, salt), TagBytes))
				{
					aes.Decrypt(new ReadOnlySpan<byte>(input, SaltBytes, NonceBytes),
						new ReadOnlySpan<byte>(input, SaltBytes + NonceBytes, cipherLength),
						new ReadOnlySpan<byte>(input, SaltBytes + NonceBytes + cipherLength, TagBytes),
						plain);
				}
			}
			catch (CryptographicException)
			{
				return null; // wrong password or damaged text: the tag does not match
			}
			try
			{
				return new UTF8Encoding(false, true).GetString(plain);
			}
			catch (DecoderFallbackException)
			{
				return null;
			}
		}

		static void checkPassword(string password)
		{
			if (password == null || password.Trim().Length == 0 || password.Length < MinPasswordLength)
				throw new ArgumentException(string.Format("Must have a password of at least {0} characters!", MinPasswordLength), "password");
		}

		static byte[] deriveKey(string password, byte[] salt)
		{
			return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, Iterations, HashAlgorithmName.SHA256, KeyBytes);
		}
	}
}
