/*
 * Declares a store for checkout data: a loading timestamp, cached ThongTinHoaDon,
 * ThongTinHanhKhach and BookingPerson collections, and a verification flag. It also has operations
 * to initialise, save asynchronously, clear, and delete single booker entries by key.
 */
using System;
using GarsaTec.Common.Models;
using GarsaTec.Common.ViewModels;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace GarsaTec.CheckOut.Services
{
	public interface ICheckOutDataService
	{
		DateTime GetLoadingTime();
		void SetLoadingTime(DateTime _time);
		void InitCacheData(bool ClearCacheData);
		Task SaveCache();
		void ClearCache();
		void ClearData();
		ObservableCollection<ThongTinHoaDon> getListHoaDonCache();
		ObservableCollection<ThongTinHanhKhach> getListHanhKhachCache();
		ObservableCollection<BookingPerson> getListNguoiDatVeCache();
		bool getIsCheckXacThucCache();
		void SaveIsCheckXacThuc(bool isCheckXacThuc);
		void DeleteNguoiDatVeCacheByKey(string key);
	}
}
