/*
 * Numbers the element kinds: label, image, barcode and QR code, starting at zero.
 */
namespace RenriNor.Model
{
    public enum enumElement
    {
        LABEL = 0,
        IMAGE = 1,
        BARCODE = 2,
        QRCODE = 3
    }
}
