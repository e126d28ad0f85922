// Stand-in for the app's servers: the issued ticket as a small one-page PDF listing the ticket's data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace GarsaTec.Server.Data
{
    public static class Pdf
    {
        /// <summary>PDF text in the standard Helvetica font: Vietnamese marks are dropped (đ → d).</summary>
        static string Plain(string s)
        {
            var d = (s ?? "").Replace('đ', 'd').Replace('Đ', 'D').Normalize(NormalizationForm.FormD);
            var sb = new StringBuilder();
            foreach (var c in d)
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark && c < 128) sb.Append(c is '(' or ')' or '\\' ? "\\" + c : c.ToString());
            return sb.ToString();
        }

        public static byte[] Ticket(Ticket t, string doiTuong)
        {
            var o = t.Offer; var b = t.Booking;
            string Money(int k) => (k * 1000).ToString("#,0", CultureInfo.InvariantCulture) + " d";
            var lines = new List<string>
            {
                "GarsaTec - VE TAU DIEN TU",
                $"Ma dat cho: {b.Code}    Ma ve: {t.TicketId}",
                $"Hanh khach: {t.HoTen}",
                $"Giay to: {t.SoGiayTo}    Doi tuong: {doiTuong}",
                $"Tau: {o.Run.Train.MacTau}    Toa: {t.Seat.Coach.ToaNo} ({t.Seat.Coach.Type.ToaXe})    Cho: {t.Seat.ChoSo} ({t.Seat.Type.MaLoaiCho} {t.Seat.Type.DienGiai})",
                $"Ga di: {o.GaDi.TenGa} ({o.GaDi.MaGa})  {o.Depart:HH:mm dd/MM/yyyy}",
                $"Ga den: {o.GaDen.TenGa} ({o.GaDen.MaGa})  {o.Arrive:HH:mm dd/MM/yyyy}",
                $"Gia ve: {Money(t.GiaVe)}    Giam doi tuong: {Money(t.GiamGiaPT)}    Khuyen mai: {Money(t.GiamGiaTG)}    Bao hiem: {Money(t.BaoHiem)}",
                $"Thanh tien: {Money(t.TienThu)}",
                t.Status == 14 ? $"Trang thai: DA TRA VE (le phi {Money(t.LePhi)}, tra lai {Money(t.TienTra)})" : $"Trang thai: Da thanh toan {b.PaidAt:HH:mm dd/MM/yyyy}"
            };
            var content = new StringBuilder("BT /F1 12 Tf 50 790 Td 16 TL\n");
            foreach (var l in lines) content.Append('(').Append(Plain(l)).Append(") Tj T*\n");
            content.Append("ET\n");
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                $"<< /Length {Encoding.ASCII.GetByteCount(content.ToString())} >>\nstream\n{content}endstream"
            };
            var ms = new MemoryStream();
            void W(string s) { var bytes = Encoding.ASCII.GetBytes(s); ms.Write(bytes, 0, bytes.Length); }
            W("%PDF-1.4\n");
            var offsets = new List<long>();
            for (int i = 0; i < objects.Length; i++) { offsets.Add(ms.Position); W($"{i + 1} 0 obj\n{objects[i]}\nendobj\n"); }
            long xref = ms.Position;
            W($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (var off in offsets) W($"{off:D10} 00000 n \n");
            W($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return ms.ToArray();
        }
    }
}
