/*
 * Declares the checkout operations a service exposes. The booking, promotion, status, payment and
 * adult-ticket calls complete with a bare Task, while the account-data calls yield a long for add
 * and update and a bool for delete.
 */
using System.Threading.Tasks;
using GarsaTec.Common.Dto;
using Infra.Common.Adapter;

namespace GarsaTec.CheckOut.Services
{
	public interface ICheckOutService
	{
		Task SaveBookingsAsync(SaveBookingInput input);

		Task GetKhuyenMaiOnlyAsync(InputKhuyenMaiOnly input);

		Task GetBookingInfosAsync(BookingInfoInput input);

		Task GetBookingStatusAsync(BookingStatusInput input);

		Task UpdatePaymentMethodAsync(UpdateBookingInput input);
		Task CheckAdultTicketAsync(CheckAdultTicketInput input);

		/// <summary>
		/// Unlike the DatabaseApiAdapter methods with matching names, these take no userName or
		/// access token, and their results are reduced to a long or bool rather than a
		/// ResponseDetail.
		/// </summary>
		Task<long> AddCungChangByUserAsync(CungChangItem input);
		Task<long> UpdateThongTinNguoiDiTauByUserAsync(ThongTinNguoiDiTauItem input);
		Task<long> UpdateThongTinNguoiDatVeByUserAsync(ThongTinNguoiDatVeItem input);
		Task<long> UpdateThongTinHoaDonByUserAsync(ThongTinHoaDonItem input);
		Task<bool> DeleteThongTinNguoiDiTauByIDAsync(ThongTinNguoiDiTauItem input);
		Task<bool> DeleteThongTinHoaDonByIDAsync(ThongTinHoaDonItem input);
		Task<bool> DeleteThongTinNguoiDatVeByIDAsync(ThongTinNguoiDatVeItem input);
	}
}
