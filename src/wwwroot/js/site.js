// Page helpers that the screens' scripts call; loaded before the page body.

function notifyMsg(title, message, color, icon) {
    iziToast.show({ title: title, message: message, color: color, icon: icon, position: 'topRight' });
}

// BlockUI options of the save and delete flows. The delete flows never call $.unblockUI, so the
// overlay lifts by itself.
var reloadLoading = { message: '<h4>Please wait...</h4>', timeout: 1500, baseZ: 2000 };

// Fills a select with one option a row of a list, its id as the value.
function fillOptions(url, select, text) {
    $.ajax({ url: url, type: "GET", datatype: "json" }).done(function (data) {
        $(select).empty();
        for (var i = 0; i < data.length; i++) {
            $(select).append($('<option>').val(data[i].id).text(data[i][text]));
        }
    });
}

function _ShowMembershipOption() {
    fillOptions('/Corporate/GetMembershipListOption', '#memtier-option', 'membershipName');
}

function ShowOptBtype() {
    fillOptions('/Business/GetBusinessTypeList', '#btype-option', 'businessTypeName');
}

function ShowVendorOpt() {
    fillOptions('/Vendor/GetVendorList', '#vendor-option', 'vendorName');
}
