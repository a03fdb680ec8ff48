/*
 * Static transforms that ImageDecoder applies to a decoded image. ConvertToRgb and
 * UpsampleComponents return either a new image or the same instance when nothing needs doing,
 * while ClipComponent and ScaleComponent rewrite one component's kc samples in place and then
 * update its precision fields. Each component holds jt*ju ints in kc, stored row after row. A new
 * image is made by filling one n per component, building a q from them, and then copying over the
 * image-level kf, kg, kh and ki values and the sample data.
 */
using System;

#pragma warning disable 1591

namespace BitMiracle.Jpeg2k
{
	internal static class ImageConverter
	{
		public static q ConvertToRgb(q image)
		{
			// Unknown, Unspecified and Srgb images come back as the same instance, only Gray is
			// converted, and any other color space throws.
			if (image.kk == ColorSpace.Unknown || image.kk == ColorSpace.Unspecified || image.kk == ColorSpace.Srgb)
				return image;

			if (image.kk == ColorSpace.Gray)
				return ConvertGrayToRgb(image);

			throw new J2kException("Do not know how to convert image to RGB colorspace.");
		}

		public static q UpsampleComponents(q image)
		{
			// The scan stops at the first component with jr or js above 1, so the kb check runs
			// only on that component and the ones before it.
			bool upsampleNeeded = false;
			for (uint compIndex = 0; compIndex < image.kj; compIndex++)
			{
				if (image.kl[compIndex].kb > 0)
				{
					throw new J2kException("Can not upsample reduced image.");
				}

				if (image.kl[compIndex].jr > 1 || image.kl[compIndex].js > 1)
				{
					upsampleNeeded = true;
					break;
				}
			}

			if (!upsampleNeeded)
				return image;

			// Each parameter keeps its component's own jt and ju, except in a direction where jr
			// or js is above 1: there it takes the whole image span, kh - kf or ki - kg. The
			// origin becomes the image's kf and kg, and ji and jj become 1.
			n[] parameters = new n[image.kj];
			for (uint paramIndex = 0; paramIndex < image.kj; paramIndex++)
			{
				parameters[paramIndex] = new n();
				n param = parameters[paramIndex];
				p original = image.kl[paramIndex];
				param.jp = original.jy;
				param.jo = original.jx;
				param.jq = original.jz;
				param.jm = image.kf;
				param.jn = image.kg;
				param.ji = 1;
				param.jj = 1;
				param.jk = original.jt;
				param.jl = original.ju;
				if (original.jr > 1)
					param.jk = image.kh - image.kf;
				if (original.js > 1)
					param.jl = image.ki - image.kg;
			}

			q result = new q(image.kj, parameters, image.kk);
			result.kf = image.kf;
			result.kh = image.kh;
			result.kg = image.kg;
			result.ki = image.ki;

			for (uint componentIndex = 0; componentIndex < image.kj; componentIndex++)
			{
				p target = result.kl[componentIndex];
				p source = image.kl[componentIndex];
				target.kb = source.kb;
				target.kd = source.kd;
				target.ka = source.ka;
				if (source.jr > 1 || source.js > 1)
				{
					// These values count the leading zero columns and rows. For example, jr = 2,
					// jv = 3 and kf = 5 give 2*3 - 5 = 1. Each must be below jr or js. They are
					// uint, so a negative difference wraps to a huge value and also throws.
					uint xOffset = source.jr * source.jv - image.kf;
					uint yOffset = source.js * source.jw - image.kg;
					if (xOffset >= source.jr || yOffset >= source.js)
						throw new J2kException("Can not upsample the image. Invalid image/component parameters found.");

					uint dstRow = 0;
					uint row = 0;
					// Rows above yOffset are zero across the whole target width.
					while (row < yOffset)
					{
						uint column = 0, position = dstRow;
						while (column < target.jt)
						{
							target.kc[position] = 0;
							column++;
							position++;
						}

						dstRow += target.jt;
						row++;
					}

					uint srcRow = 0;
					// Each pass expands one source row into one target row and then copies it js -
					// 1 times, so row advances by js. The loop stops once a full block of js rows
					// no longer fits, and the tail below handles the rest. The guard keeps the
					// uint subtraction from wrapping when ju is below js - 1.
					if (target.ju > source.js - 1)
					{
						while (row < target.ju - (source.js - 1))
						{
							uint srcColumn = 0, dstColumn = 0;
							// After xOffset zero columns, each source sample is written jr times
							// in a row; for example, with jr = 2 the samples a, b become a, a, b,
							// b.
							while (dstColumn < xOffset)
							{
								target.kc[dstRow + dstColumn] = 0;
								dstColumn++;
							}

							if (target.jt > source.jr - 1)
							{
								while (dstColumn < target.jt - (source.jr - 1))
								{
									for (uint repeat = 0; repeat < source.jr; repeat++)
									{
										target.kc[dstRow + dstColumn + repeat] = source.kc[srcRow + srcColumn];
									}

									dstColumn += source.jr;
									srcColumn++;
								}
							}

							// Any columns left over, fewer than jr of them, each get the next
							// source sample once, and srcColumn does not advance.
							while (dstColumn < target.jt)
							{
								target.kc[dstRow + dstColumn] = source.kc[srcRow + srcColumn];
								dstColumn++;
							}

							dstRow += target.jt;
							// BlockCopy counts bytes, hence the sizeof(int) factors; each copy
							// repeats the row just written in the next row.
							for (uint line = 1; line < source.js; line++)
							{
								System.Buffer.BlockCopy(target.kc, (int)((dstRow - target.jt)*sizeof(int)), target.kc, (int)(dstRow*sizeof(int)), (int)(target.jt
									*sizeof(int)));
								dstRow += target.jt;
							}

							srcRow += source.jt;
							row += source.js;
						}
					}

					// Tail: when fewer than js rows remain, the next source row is expanded once
					// in the same way and then copied into every remaining target row.
					if (row < target.ju)
					{
						uint lastSrcColumn = 0, lastDstColumn = 0;
						while (lastDstColumn < xOffset)
						{
							target.kc[dstRow + lastDstColumn] = 0;
							lastDstColumn++;
						}

						if (target.jt > source.jr - 1)
						{
							while (lastDstColumn < target.jt - (source.jr - 1))
							{
								for (uint repeat = 0; repeat < source.jr; repeat++)
								{
									target.kc[dstRow + lastDstColumn + repeat] = source.kc[srcRow + lastSrcColumn];
								}

								lastDstColumn += source.jr;
								lastSrcColumn++;
							}
						}

						while (lastDstColumn < target.jt)
						{
							target.kc[dstRow + lastDstColumn] = source.kc[srcRow + lastSrcColumn];
							lastDstColumn++;
						}

						dstRow += target.jt;
						row++;
						while (row < target.ju)
						{
							System.Buffer.BlockCopy(target.kc, (int)((dstRow - target.jt)*sizeof(int)), target.kc, (int)(dstRow*sizeof(int)), (int)(target.jt
								*sizeof(int)));
							dstRow += target.jt;
							row++;
						}
					}
				}
				else
				{
					// A component with jr and js both 1 is copied sample for sample.
					System.Buffer.BlockCopy(source.kc, 0, target.kc, 0, (int)(source.jt*source.ju*sizeof(int)));
				}
			}

			return result;
		}

		/// <summary>
		/// Clamps samples in place to the range of precision bits, then stores precision in jx.
		/// Signed components (jz nonzero) use -2^(p-1) to 2^(p-1)-1, so p = 8 gives -128..127.
		/// Unsigned ones cap at 2^p - 1 = 255 and are compared as uint, so a negative int counts as
		/// large and is set to 255. With p of 32 or more, no value changes.
		/// </summary>
		public static void ClipComponent(p component, uint precision)
		{
			uint maxValue = uint.MaxValue;
			if (precision < 32)
			{
				maxValue = (1U << (int)precision) - 1;
			}

			uint count = component.jt*component.ju;
			if (component.jz != 0)
			{
				int[] signedData = component.kc;
				int max = (int)(maxValue/2);
				int min = -max - 1;
				for (uint i = 0; i < count; i++)
				{
					if (signedData[i] > max)
						signedData[i] = max;
					else
					{
						if (signedData[i] < min)
						{
							signedData[i] = min;
						}
					}
				}
			}
			else
			{
				int[] unsignedData = component.kc;
				for (uint i = 0; i < count; i++)
				{
					if ((uint)unsignedData[i] > maxValue)
						unsignedData[i] = (int)maxValue;
				}
			}

			component.jx = precision;
		}

		/// <summary>
		/// Equal precision returns at once, and a higher target goes to ScaleComponentUp. A lower
		/// target shifts each sample right by the difference, arithmetic for signed and logical for
		/// unsigned; 12 to 8 bits shifts by 4, so 4095 becomes 255. Both jx and jy then hold the
		/// new precision.
		/// </summary>
		public static void ScaleComponent(p component, uint precision)
		{
			if (component.jx == precision)
				return;
			if (component.jx < precision)
			{
				ScaleComponentUp(component, precision);
				return;
			}

			int shift = (int)(component.jx - precision);
			uint count = component.jt*component.ju;
			if (component.jz != 0)
			{
				int[] signedData = component.kc;
				for (uint i = 0; i < count; i++)
				{
					signedData[i] >>= shift;
				}
			}
			else
			{
				int[] unsignedData = component.kc;
				for (uint i = 0; i < count; i++)
				{
					unsignedData[i] = (int)((uint)unsignedData[i] >> shift);
				}
			}

			component.jy = precision;
			component.jx = precision;
		}

		/// <summary>
		/// Multiplies each sample by the ratio of new to old range, using 64-bit math. For signed
		/// samples the ratio is 2^(p-1) over 2^(jx-1), so from 8 to 12 bits -128 becomes
		/// -128*2048/128 = -2048. For unsigned it is (2^p - 1) over (2^jx - 1), so 255 becomes
		/// 255*4095/255 = 4095.
		/// </summary>
		private static void ScaleComponentUp(p component, uint precision)
		{
			uint count = component.jt*component.ju;
			if (component.jz != 0)
			{
				long newMax = 1L << ((int)precision - 1), oldMax = 1L << ((int)component.jx - 1);
				int[] signedData = component.kc;
				for (uint i = 0; i < count; i++)
				{
					signedData[i] = (int)(signedData[i]*newMax/oldMax);
				}
			}
			else
			{
				ulong newMax = (uint)((1 << (int)precision) - 1), oldMax = (uint)((1 << (int)component.jx) - 1);
				int[] unsignedData = component.kc;
				for (uint i = 0; i < count; i++)
				{
					unsignedData[i] = (int)((ulong)(unsignedData[i]*(long)newMax)/oldMax);
				}
			}

			component.jx = precision;
			component.jy = precision;
		}

		/// <summary>
		/// Builds an Srgb image with kj + 2 components. The first three are identical copies of
		/// component 0, both parameters and samples, and each further component i moves to index i
		/// + 2; for example, a gray image with one extra component becomes three gray copies plus
		/// that component at index 3.
		/// </summary>
		private static q ConvertGrayToRgb(q image)
		{
			n[] parameters = new n[image.kj + 2];
			for (uint i = 0; i < 3; i++)
			{
				parameters[i] = new n();
				parameters[i].jp = image.kl[0].jy;
				parameters[i].ji = image.kl[0].jr;
				parameters[i].jj = image.kl[0].js;
				parameters[i].jl = image.kl[0].ju;
				parameters[i].jk = image.kl[0].jt;
				parameters[i].jo = image.kl[0].jx;
				parameters[i].jq = image.kl[0].jz;
				parameters[i].jm = image.kl[0].jv;
				parameters[i].jn = image.kl[0].jw;
			}

			for (uint i = 1; i < image.kj; i++)
			{
				parameters[i + 2] = new n();
				parameters[i + 2].jp = image.kl[i].jy;
				parameters[i + 2].ji = image.kl[i].jr;
				parameters[i + 2].jj = image.kl[i].js;
				parameters[i + 2].jl = image.kl[i].ju;
				parameters[i + 2].jk = image.kl[i].jt;
				parameters[i + 2].jo = image.kl[i].jx;
				parameters[i + 2].jq = image.kl[i].jz;
				parameters[i + 2].jm = image.kl[i].jv;
				parameters[i + 2].jn = image.kl[i].jw;
			}

			q result = new q(image.kj + 2, parameters, ColorSpace.Srgb);
			result.kf = image.kf;
			result.kh = image.kh;
			result.kg = image.kg;
			result.ki = image.ki;
			for (uint i = 0; i < 3; i++)
			{
				result.kl[i].kb = image.kl[0].kb;
				result.kl[i].kd = image.kl[0].kd;
				result.kl[i].ka = image.kl[0].ka;
			}

			System.Buffer.BlockCopy(image.kl[0].kc, 0, result.kl[0].kc, 0, (int)(image.kl[0].jt*image.kl[0].ju*sizeof(int)));
			System.Buffer.BlockCopy(image.kl[0].kc, 0, result.kl[1].kc, 0, (int)(image.kl[0].jt*image.kl[0].ju*sizeof(int)));
			System.Buffer.BlockCopy(image.kl[0].kc, 0, result.kl[2].kc, 0, (int)(image.kl[0].jt*image.kl[0].ju*sizeof(int)));
			for (uint i = 1; i < image.kj; i++)
			{
				result.kl[i + 2].kb = image.kl[i].kb;
				result.kl[i + 2].kd = image.kl[i].kd;
				result.kl[i + 2].ka = image.kl[i].ka;
				System.Buffer.BlockCopy(image.kl[i].kc, 0, result.kl[i + 2].kc, 0, (int)(image.kl[i].jt*image.kl[i].ju*sizeof(int)));
			}

			return result;
		}
	}
}
